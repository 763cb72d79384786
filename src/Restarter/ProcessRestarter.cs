/*
 * Restarts each running process with the given name. For each match it records the executable
 * path, then asks the process to exit by closing its main window, then by setting a named event,
 * and finally kills it. It then relaunches that path with a --rr argument. The first failure stops
 * the loop and returns that step's code, and with no matching processes the result is Ok.
 */
using System.Diagnostics;
using System.Threading;
using Restarter.Models;

namespace Restarter;

public static class ProcessRestarter
{
    public static int Restart(Arguments args)
    {
        foreach (var process in Process.GetProcessesByName(args.Name))
        {
            // Disposes each Process handle once its attempt ends, including on early returns.
            using (process)
            {
                if (!TryStoppingProcess(process, args, out var fileName))
                {
                    return ReturnCodes.ErrorStoppingProcess;
                }

                if (!TryStartingProcess(fileName))
                {
                    return ReturnCodes.ErrorStartingProcess;
                }
            }
        }

        return ReturnCodes.Ok;
    }

    private static bool TryStoppingProcess(Process process, Arguments args, out string fileName)
    {
        try
        {
            // Converted for WaitForExit, so 10 seconds becomes 10000 milliseconds.
            var timeout = (int)args.Timeout.TotalMilliseconds;
            // Read before any stop attempt, while the process is still running.
            fileName = process.MainModule?.FileName;

            if (TryClosingNormally(process, timeout))
            {
                return true;
            }

            if (TrySignalling(process, timeout))
            {
                return true;
            }

            // Reached only after both graceful attempts time out; the kill counts as success
            // without waiting for exit.
            process.Kill();
        }
        catch
        {
            // The out parameter must be assigned on every path, including this one.
            fileName = null;
            return false;
        }

        return true;
    }

    private static bool TrySignalling(Process process, int waitTimeout)
    {
        // For process id 1234 the name is ExitRequest1234; only a process waiting on an event of
        // that name can react.
        var eventName = "ExitRequest" + process.Id.ToString();
        EventWaitHandle handle = new(false, EventResetMode.ManualReset, eventName);
        handle.Set();
        return process.WaitForExit(waitTimeout);
    }

    private static bool TryClosingNormally(Process process, int waitTimeout)
    {
        process.CloseMainWindow();
        return process.WaitForExit(waitTimeout);
    }

    private static bool TryStartingProcess(string fileName)
    {
        try
        {
            // Any exception here, such as one caused by a missing path, is reported as failure by
            // the catch.
            var startedProcess = Process.Start(fileName, "--rr");

            if (startedProcess == null)
            {
                return false;
            }

            // Releases only this handle; the new process keeps running.
            startedProcess.Close();
        }
        catch
        {
            return false;
        }

        return true;
    }
}
