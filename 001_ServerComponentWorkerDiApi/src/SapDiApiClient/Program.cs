/*
 * Starts the worker in order: log, parent-process watch, pipe host, then background startup
 * checks. Application.Run with no form keeps the main thread in a message loop until
 * Environment.Exit ends the process.
 */
using System.Windows.Forms;
using B1Connector.DiApiWorkerClient.Control;
using B1Connector.Shared.Control;

namespace B1Connector.DiApiWorkerClient
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            LogController.CreateDefaultLog();
            ProcessMonitor.StartMonitoring();

            var sm = new ServiceManager();
            sm.OpenAll();

            DiSetupController.TestDiConnections();
            Application.Run();
        }
    }
}
