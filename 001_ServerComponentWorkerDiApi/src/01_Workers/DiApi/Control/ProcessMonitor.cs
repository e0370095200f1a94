/*
 * Ties this worker's life to the B1Connector process: a background task checks once a second for
 * processes with that name and exits with code 0 when none remain.
 */
namespace ServerComponent.Worker.DiApi.Control
{
    using System;
    using System.Diagnostics;
    using System.Threading.Tasks;

    using Common.Logging;

    using Microsoft.Practices.ServiceLocation;
    using ServerComponent.Shared.Control;

    internal static class ProcessMonitor
    {
        internal static void StartMonitoring()
        {
            Task.Run(
                () =>
                    {
                        while (true)
                        {
                            var processesByName = MonoProcesses.GetProcessesByName("B1Connector");
                            if (processesByName.Length == 0)
                            {
                                Environment.Exit(0);
                            }

                            // The loop never ends on its own; only the exit stops it.
                            System.Threading.Thread.Sleep(1000);
                        }
                    });
        }
    }
}
