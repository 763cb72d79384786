/*
 * Holds the parsed command-line options: the target name, a service-or-process switch and a wait
 * timeout in seconds.
 */
using System;
using CommandLine;

namespace Restarter.Models;

public class Arguments
{
    [Option('n', "name", Required = true)]
    public string Name { get; set; }

    [Option('s', "service")]
    public bool IsWindowsService { get; set; }

    [Option('t', "timeout", Default = 10)]
    public int TimeoutInSeconds { get; set; }

    /// <summary>
    /// The default of 10 gives a ten-second wait.
    /// </summary>
    public TimeSpan Timeout => TimeSpan.FromSeconds(TimeoutInSeconds);
}
