/*
 * Parses the arguments and hands them to the process or service restarter according to the service
 * flag, returning its code as the exit code; parse errors give InvalidArguments.
 */
using CommandLine;
using Restarter;
using Restarter.Models;

namespace Restarter;

static class Program
{
    static int Main(string[] args)
    {
        var parser = Parser.Default.ParseArguments<Arguments>(args);
        // Stays -1 only if neither callback runs.
        var result = ReturnCodes.UnknownError;

        parser.WithParsed(parsedArguments =>
        {
            if (!parsedArguments.IsWindowsService)
            {
                result = ProcessRestarter.Restart(parsedArguments);
            }
            else
            {
                result = ServiceRestarter.Restart(parsedArguments);
            }
        }).WithNotParsed(errors =>
        {
            result = ReturnCodes.InvalidArguments;
        });

        return result;
    }
}
