// A plain stand-in for the Windows service manager, which is not on these machines; Restarter.csproj
// compiles it in place of System.ServiceProcess where the OS is not Windows. A service is a file named
// after it in the folder "services" under the temp folder, holding its status: Running or Stopped.
using System.IO;
using System.Threading;

namespace System.ServiceProcess;

public enum ServiceControllerStatus
{
    Stopped,
    Running
}

public class ServiceController
{
    private readonly string path;

    public ServiceController(string name)
    {
        path = Path.Combine(Path.GetTempPath(), "services", name);
    }

    /// <summary>
    /// Stopping an already stopped service succeeds here, unlike ServiceController, which throws
    /// InvalidOperationException.
    /// </summary>
    public ServiceControllerStatus Status =>
        (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), File.ReadAllText(ExistingPath()).Trim());

    public void Stop() => File.WriteAllText(ExistingPath(), "Stopped");

    public void Start() => File.WriteAllText(ExistingPath(), "Running");

    public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
    {
        var end = DateTime.UtcNow + timeout;

        while (Status != desiredStatus)
        {
            if (DateTime.UtcNow > end)
            {
                throw new TimeoutException();
            }

            Thread.Sleep(100);
        }
    }

    private string ExistingPath()
    {
        if (!File.Exists(path))
        {
            throw new InvalidOperationException("Service " + Path.GetFileName(path) + " was not found.");
        }

        return path;
    }
}
