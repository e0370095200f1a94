/*
 * Entry point that either installs or uninstalls the service executable, or runs it under the
 * Service Control Manager. With "/i" or "/u" as the first argument it runs a TransactedInstaller
 * over this assembly, which picks up WindowsServiceInstaller through its RunInstaller attribute.
 * With no arguments it runs ConnectorService. Two global handlers write otherwise unhandled
 * exceptions to the console and the default log.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System.Windows.Forms;
using ServerComponent.Shared.Control;
using Elderix.Logging;

namespace B1Connector
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.ThreadException += Application_ThreadException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            try
            {
                // Created before any branch, since every path below writes to the default log.
                LogController.CreateDefaultLog();

                // A first argument other than "/i" or "/u" matches neither branch, so the process
                // exits without installing or running anything.
                if (args.Length > 0)
                {
                    try
                    {
                        if (args[0] == "/i")
                        {
                            // TransactedInstaller rolls back the install if any installer in it
                            // fails. The Hashtable receives the saved installation state.
                            new TransactedInstaller { Installers = { new AssemblyInstaller(Assembly.GetExecutingAssembly().Location, null) } }.Install(new Hashtable());
                        }
                        else if (args[0] == "/u")
                        {
                            new TransactedInstaller { Installers = { new AssemblyInstaller(Assembly.GetExecutingAssembly().Location, null) } }.Uninstall(null);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.WriteDefaultLogEntry("Exception when updating install: (B1Connector)" + ex);
                    }
                }
                else
                {
                    Log.WriteDefaultLogEntry("B1Connector: Service starting");
                    try
                    {
                        // Blocks until the service stops.
                        ServiceBase.Run(new ServiceBase[] { new ConnectorService() });
                    }
                    catch (Exception ex)
                    {
                        Log.WriteDefaultLogEntry("Service: Exception ServiceBase (B1Connector): " + ex);
                    }
                }

            }
            catch (Exception ex)
            {
                Log.WriteDefaultLogEntry("Service: Exception Main (B1Connector): " + ex);
                // Only failures that escape the inner handlers, such as one from creating the log,
                // also send an exception email.
                EmailController.SendExceptionEmail(ex);
            }
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = (Exception)e.ExceptionObject;
            // IsTerminating is appended so the log shows whether the runtime is ending the
            // process.
            string errorMsg = "CurrentDomain_UnhandledException caught: " + ex + "Runtime terminating:" + e.IsTerminating.ToString();

            string msgToLog = "MAIN exception: " + errorMsg;
            Console.WriteLine(msgToLog);

            Elderix.Logging.Log.WriteDefaultLogEntry(msgToLog);
        }

        static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            string errorMsg = "CurrentDomain_UnhandledException caught: " + e.Exception;

            string msgToLog = "Thread exception: " + errorMsg;
            Console.WriteLine(msgToLog);

            Elderix.Logging.Log.WriteDefaultLogEntry(msgToLog);
        }
    }
}
