/*
 * Ends the worker with exit code 0 once no process with the given name is running, polling once a
 * second on a background task. If none is running at startup, the worker ends at the first check.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace B1Connector.DiApiWorkerClient.Control
{
    internal static class ProcessMonitor
    {
        internal static void StartMonitoring()
        {
            Task.Run(() =>
            {
                while (true)
                {
                    var processInstances = Process.GetProcessesByName("B1Connector");
                    if (processInstances.Length == 0)
                    {
                        Environment.Exit(0);
                    }
                    Thread.Sleep(1000);
                }
            });
        }
    }
}
