using System.IO;
using Autofac;
using Autofac.Extras.CommonServiceLocator;
using Elderix.Utilities.Logging;
using Common.Autofac.Modules;
using Microsoft.Practices.ServiceLocation;
using ServerComponent.Worker.DiApi.Control;
using Elderix.Utilities.Misc;
using ServerComponent.Shared.Control;


namespace ServerComponent.Worker.DiApi
{
    class Program
    {
        private static IContainer _container;


        static void Main(string[] args)
        {
            // Setup logging
            var builder = new ContainerBuilder();
            // The log file is written to Eventlog\Eventlog.txt under the folder the executable
            // starts from.
            builder.RegisterModule(new LogModule(Path.Combine(System.Windows.Forms.Application.StartupPath, @"Eventlog", @"Eventlog.txt"))
            {
                Name = "CRM4O DI-API",
            });
            _container = builder.Build();

            // Setup simple service locator
            var csl = new AutofacServiceLocator(_container);
            // Set before monitoring, hosting and the DI test start, so all of them run with the
            // locator already in place.
            ServiceLocator.SetLocatorProvider(() => csl);

            // Start event log process monitoring
            ProcessMonitor.StartMonitoring();


            ServiceManager manager = new ServiceManager();
            // The hosts open before the DI test, so clients can reach the pipe while the
            // connections are being tested.
            manager.OpenAll();

            // Test DI API connections.
            DiSetupController.TestDiConnections();

            // Under Mono WinForms needs an X display, which a service has not: there the main thread only waits.
            if (System.Environment.OSVersion.Platform == System.PlatformID.Unix)
            {
                System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
            else
            {
                // The message loop keeps Main from returning; without it the process would exit
                // and the opened host with it.
                System.Windows.Forms.Application.Run();
            }

        }
    }
}
