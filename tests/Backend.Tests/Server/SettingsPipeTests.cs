using System;
using System.Diagnostics;
using System.IO;
using Backend.Tests.Shared;
using ServerComponent.Wizard.Control;
using Xunit;

namespace Backend.Tests.Server
{
    /// <summary>
    /// The service, run as mono-service runs it, ends with code 10 when the wizard's PipeController writes
    /// RELOAD_SETTINGS to its named pipe (so that the service manager starts it again with the new settings).
    /// </summary>
    [Collection("Subscription file")]
    public class SettingsPipeTests
    {
        [Fact]
        public void ReloadSettingsThroughThePipeEndsTheServiceWithCode10()
        {
            var outputFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
            // A unique lock file, so the run does not collide with another mono-service instance.
            var lockFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".lock");
            using (new TestSubscriptions())
            using (var service = Process.Start(new ProcessStartInfo("mono-service", "--no-daemon -l:" + lockFile + " B1Connector.exe")
            {
                WorkingDirectory = outputFolder,
                UseShellExecute = false,
                RedirectStandardOutput = true
            }))
            {
                try
                {
                    // As the wizard does after saving; the service needs a moment to open its pipe.
                    for (var attempt = 0; attempt < 12 && !service.HasExited; attempt++)
                    {
                        // Sent again each round because the pipe may not be open yet. There are at
                        // most 12 rounds of 5 s, about 60 s, stopping as soon as the service
                        // exits.
                        PipeController.ReloadServerSettings();
                        service.WaitForExit(5000);
                    }

                    Assert.True(service.HasExited, "The service did not end");
                    Assert.Equal(10, service.ExitCode);
                }
                finally
                {
                    // Killed only if it outlived the wait. The lock file is removed either way.
                    if (!service.HasExited)
                    {
                        service.Kill();
                    }

                    File.Delete(lockFile);
                }
            }
        }
    }
}
