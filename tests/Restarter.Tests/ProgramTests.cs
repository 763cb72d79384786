/*
 * Runs the program's entry point in-process and checks its return codes. Process tests copy
 * /bin/sleep under a unique name so only their copies match by name; the service test writes
 * status files to the temp "services" folder read by ServiceController.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Restarter.Models;
using Xunit;

namespace Restarter.Tests;

public class ProgramTests
{
    /// <summary>
    /// Calls Main by reflection, assuming it takes string[] and returns the int exit code.
    /// </summary>
    private static int Run(params string[] args) =>
        (int)typeof(Arguments).Assembly.EntryPoint.Invoke(null, new object[] { args });

    /// <summary>
    /// Eight GUID hex characters keep names from clashing.
    /// </summary>
    private static string UniqueName() => "rt" + Guid.NewGuid().ToString("N").Substring(0, 8);

    private static Process[] StartCopiesOfSleep(string file, int count)
    {
        File.Copy("/bin/sleep", file);
        var processes = new Process[count];

        for (var i = 0; i < count; i++)
        {
            processes[i] = Process.Start(file, "60");
        }

        // Waits up to 5 seconds for count processes of that name; a timeout is ignored.
        SpinWait.SpinUntil(() => Process.GetProcessesByName(Path.GetFileName(file)).Length == count, 5000);
        return processes;
    }

    [Fact]
    public void RestartsEachProcessOfTheName()
    {
        var name = UniqueName();
        var file = Path.Combine(Path.GetTempPath(), name);
        var first = StartCopiesOfSleep(file, 2);

        Assert.Equal(ReturnCodes.Ok, Run("-n", name, "-t", "1"));
        Assert.All(first, process => Assert.True(process.WaitForExit(5000)));
        File.Delete(file);
    }

    [Fact]
    public void FailsWhenTheProcessFileCannotBeStartedAgain()
    {
        var name = UniqueName();
        var file = Path.Combine(Path.GetTempPath(), name);
        var first = StartCopiesOfSleep(file, 1);
        // Without the execute bit the running copy lives on but a new start from the file fails.
        Process.Start("chmod", "-x " + file).WaitForExit();

        Assert.Equal(ReturnCodes.ErrorStartingProcess, Run("-n", name, "-t", "1"));
        Assert.True(first[0].WaitForExit(5000));
        File.Delete(file);
    }

    [Fact]
    public void RestartsAServiceAndRefusesAnUnknownOne()
    {
        var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "services")).FullName;

        foreach (var status in new[] { "Running", "Stopped" })
        {
            var file = Path.Combine(folder, UniqueName());
            File.WriteAllText(file, status);

            Assert.Equal(ReturnCodes.Ok, Run("-n", Path.GetFileName(file), "-s", "-t", "1"));
            Assert.Equal("Running", File.ReadAllText(file));
            File.Delete(file);
        }

        // An unknown name has no status file, so ServiceController throws and the program reports
        // a stop error.
        Assert.Equal(ReturnCodes.ErrorStoppingProcess, Run("-n", UniqueName(), "-s", "-t", "1"));
    }

    [Fact]
    public void RefusesArgumentsWithoutAName()
    {
        Assert.Equal(ReturnCodes.InvalidArguments, Run("-t", "1"));
    }
}
