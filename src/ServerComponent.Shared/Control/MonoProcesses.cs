// Own code: under Mono on Linux a program run by the runtime ("mono B1Connector.exe", "mono-service ... B1Connector.exe")
// is a process of the runtime: Process.GetProcessesByName names it after /proc/<pid>/exe ("mono-sgen"), so it never
// finds "B1Connector". This finds such a process by its command line instead. On Windows it finds nothing beyond
// Process.GetProcessesByName. The service finds its DI worker with it, the worker the service.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace ServerComponent.Shared.Control
{
    public static class MonoProcesses
    {
        /// <summary>Process.GetProcessesByName, and the processes of the Mono runtime that run <paramref name="processName"/>.exe.</summary>
        public static Process[] GetProcessesByName(string processName)
        {
            var processes = new List<Process>(Process.GetProcessesByName(processName));
            if (Environment.OSVersion.Platform != PlatformID.Unix || !Directory.Exists("/proc"))
            {
                return processes.ToArray();
            }

            var programFile = processName + ".exe";
            foreach (var directory in Directory.GetDirectories("/proc"))
            {
                int pid;
                if (!int.TryParse(Path.GetFileName(directory), out pid))
                {
                    continue;
                }

                string[] arguments;
                try
                {
                    arguments = File.ReadAllText(Path.Combine(directory, "cmdline")).Split('\0');
                }
                catch (Exception)
                {
                    // The process ended meanwhile, or is not ours to read.
                    continue;
                }

                if (arguments.Length < 2 || !Path.GetFileName(arguments[0]).StartsWith("mono", StringComparison.Ordinal))
                {
                    continue;
                }

                for (var i = 1; i < arguments.Length; i++)
                {
                    if (string.Equals(Path.GetFileName(arguments[i]), programFile, StringComparison.OrdinalIgnoreCase))
                    {
                        try
                        {
                            processes.Add(Process.GetProcessById(pid));
                        }
                        catch (ArgumentException)
                        {
                            // The process ended meanwhile.
                        }

                        break;
                    }
                }
            }

            return processes.ToArray();
        }
    }
}
