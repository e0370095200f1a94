// Own code: under Mono on Linux a program run by the runtime ("mono B1Connector.exe", "mono-service ... B1Connector.exe")
// is a process of the runtime: Process.GetProcessesByName names it after /proc/<pid>/exe ("mono-sgen"), so it never
// finds "B1Connector". This finds such a process by its command line instead. On Windows it finds nothing, and the
// caller's Process.GetProcessesByName stays the only check there.
using System;
using System.IO;

namespace ServerComponent.Worker.DiApi.Control
{
    internal static class MonoProcesses
    {
        /// <summary>Whether a process of the Mono runtime runs the program <paramref name="processName"/>.exe.</summary>
        internal static bool IsRunning(string processName)
        {
            if (Environment.OSVersion.Platform != PlatformID.Unix || !Directory.Exists("/proc"))
            {
                return false;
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
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
