/*
 * Restarts a Windows service by name through one ServiceController. It stops the service unless it
 * is already stopped and waits up to the timeout for Stopped. It then starts the service and waits
 * for Running. Any exception in either step, including a wait that times out, becomes that step's
 * error code.
 */
using System;
using System.ServiceProcess;
using Restarter.Models;

namespace Restarter;

public static class ServiceRestarter
{
    public static int Restart(Arguments args)
    {
        ServiceController serviceController = new(args.Name);

        if (!TryStopping(serviceController, args.Timeout))
        {
            return ReturnCodes.ErrorStoppingProcess;
        }

        if (!TryStarting(serviceController, args.Timeout))
        {
            return ReturnCodes.ErrorStartingProcess;
        }

        return ReturnCodes.Ok;
    }

    private static bool TryStopping(ServiceController serviceController, TimeSpan timeSpan)
    {
        try
        {
            // Calling Stop on a stopped service would throw, so the call is skipped, but the wait
            // below still confirms the state.
            if (serviceController.Status != ServiceControllerStatus.Stopped)
            {
                serviceController.Stop();
            }

            serviceController.WaitForStatus(ServiceControllerStatus.Stopped, timeSpan);
        }
        catch (Exception)
        {
            return false;
        }

        return true;
    }
    
    private static bool TryStarting(ServiceController serviceController, TimeSpan timeSpan)
    {
        try
        {
            serviceController.Start();
            serviceController.WaitForStatus(ServiceControllerStatus.Running, timeSpan);
        }
        catch
        {
            return false;
        }

        return true;
    }
}
