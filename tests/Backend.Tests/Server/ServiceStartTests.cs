/*
 * Checks the server's start end to end. The first test calls Main.Start in process with no
 * subscription file and looks for the refusal in the log. The second starts the cloud program on a
 * free port and the service under mono-service, and points the service at that port through
 * override files in the common application data folder. It then waits in the service's log for the
 * refusal and the database check, and posts a dashboard request to the self host. Log text is
 * compared only from the length the log had before each test, and the finally block ends both
 * processes and restores the override files.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Backend.Tests.Shared;
using Common.Model;
using Connector.Web.Shared.Control;
using Connector.Web.Shared.Model;
using Newtonsoft.Json;
using ServerComponent.Shared.Control;
using ServerComponent.Worker;
using Xunit;

namespace Backend.Tests.Server
{
    /// <summary>
    /// The server's start: without a subscription Main.Start logs that it could not start; with one the
    /// service (mono-service B1Connector.exe) starts the DI worker, reaches the cloud stand-in through the override
    /// files, logs its refusal, and its self host answers on the advanced settings' HosterPort.
    /// </summary>
    [Collection("Subscription file")]
    public class ServiceStartTests
    {
        /// <summary>
        /// The log beside the test assembly, which the in-process Main.Start writes to; the
        /// service's own log lies one folder up.
        /// </summary>
        private static readonly string LogFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Eventlog", "Eventlog.txt");

        [Fact]
        public void WithoutASubscriptionTheServerLogsThatItCouldNotStart()
        {
            // Only text written after this length counts, so entries left by earlier runs in the
            // same log cannot satisfy the check.
            var logged = LogLength(LogFile);
            using (new TestSubscriptions())
            {
                // Inside the using block the subscription file has been removed, so Main.Start
                // finds no subscription.
                new Main().Start();
            }

            Assert.Contains("Could not start: CRM for Outlook Server as no subscription was found", LogSince(LogFile, logged));
        }

        [Fact]
        public async Task WithASubscriptionTheServiceStartsTheWorkerConnectsToTheCloudIsRefusedAndListens()
        {
            var port = FreePort();
            // The parent of the test's base directory, where B1Connector.exe and the cloud program
            // are run from.
            var outputFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
            var serviceLog = Path.Combine(outputFolder, "Eventlog", "Eventlog.txt");
            var common = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            var overrides = new[] { Path.Combine(common, "OVERRIDDEN_CRMFO_CLOUD_URL.txt"), Path.Combine(common, "OVERRIDDEN_CRMFO_PORTAL_URL.txt") };
            // Any override files already present are kept by content, null where none existed, for
            // the finally block to restore.
            var saved = Array.ConvertAll(overrides, x => File.Exists(x) ? File.ReadAllText(x) : null);
            // A lock file with a new name each run, passed to mono-service with -l and deleted in
            // the finally block.
            var lockFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".lock");
            // The cloud program listens on the loopback address at the free port chosen above.
            var cloud = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(outputFolder, "CloudStandIn.exe") + "\" --url http://127.0.0.1:" + port + "/") { UseShellExecute = false });
            Process service = null;
            using (var subscriptions = new TestSubscriptions())
            {
                try
                {
                    // The service is started only after the subscription and both override files
                    // are written.
                    SubscriptionController.AddOrUpdateSubscriptionAndSave(TestSubscriptions.ApiKey, TestSubscriptions.HanaSubscription());
                    File.WriteAllText(overrides[0], "http://127.0.0.1:" + port + "/");
                    File.WriteAllText(overrides[1], "http://127.0.0.1:" + port + "/portal/");
                    var logged = LogLength(serviceLog);

                    // As its users run it: mono-service, which starts the DI worker beside it.
                    service = Process.Start(new ProcessStartInfo("mono-service", "--no-daemon -l:" + lockFile + " B1Connector.exe") { WorkingDirectory = outputFolder, UseShellExecute = false });
                    // The service gets 150 seconds to log the refusal, checked every 500
                    // milliseconds.
                    var deadline = DateTime.UtcNow.AddSeconds(150);
                    while (!LogSince(serviceLog, logged).Contains("Could not subscribe as server: This server is not approved for the subscription " + TestSubscriptions.ApiKey))
                    {
                        // Fails at once if either process has exited rather than waiting out the
                        // deadline, and shows the log written so far.
                        Assert.True(DateTime.UtcNow < deadline && !service.HasExited && !cloud.HasExited, "No refusal logged: " + LogSince(serviceLog, logged));
                        await Task.Delay(500);
                    }

                    // Checked after the refusal is logged, in the same slice of the log.
                    Assert.Contains("SAP connection OK", LogSince(serviceLog, logged));

                    // The self host starts beside the subscription; it hands back each answer, one a line: a
                    // dashboard request answers once per feature.
                    var features = new FeatureRequest("SBODEMOUS", new List<Feature> { new Feature(FeatureType.GeneralFeature, "activities", FeatureAsEnum.MyOpenActivities),
                        new Feature(FeatureType.GeneralFeature, "kpi", FeatureAsEnum.SalesKpi) }, new FeatureRequestFilter(), new FeatureRequestTodoItemSettings(DateTime.Today));
                    var logins = new List<LoginInformation> { new LoginInformation("manager", "", "SBODEMOUS", TestSubscriptions.ApiKey) };
                    string reply = null;
                    // Retries while the self host is not yet listening. Attempts 0 to 19 swallow a
                    // WebException and wait 500 ms; on attempt 20 the filter is false, so that
                    // exception fails the test.
                    for (var attempt = 0; reply == null; attempt++)
                    {
                        try
                        {
                            using (var client = new WebClient())
                            {
                                // The self host is reached on the fixed port 8733, not on the free
                                // port used for the cloud program.
                                reply = client.UploadString("http://127.0.0.1:8733/", ServerRequests.Packet(TransferDataType.FeatureRequest, features, logins: logins));
                            }
                        }
                        catch (WebException) when (attempt < 20)
                        {
                            await Task.Delay(500);
                        }
                    }

                    // The reply holds one HeaderPacket JSON per line. Trimming the last newline
                    // avoids an empty final line, and each line's Data is parsed into a
                    // ResponseWrapper and read as a FeatureResponse.
                    var answers = Array.ConvertAll(reply.TrimEnd('\n').Split('\n'), line => ServerRequests.Read<FeatureResponse>(ResponseController.GetRequestFromString(JsonConvert.DeserializeObject<HeaderPacket>(line).Data)));
                    Assert.Equal(new[] { FeatureAsEnum.MyOpenActivities, FeatureAsEnum.SalesKpi }, Array.ConvertAll(answers, answer => answer.Feature));
                }
                finally
                {
                    // service is still null if the test failed before starting it.
                    foreach (var process in new[] { service, cloud })
                    {
                        if (process != null && !process.HasExited)
                        {
                            process.Kill();
                            process.WaitForExit();
                        }
                    }

                    // The worker ends itself within about a second once the service is gone.
                    Thread.Sleep(3000);
                    File.Delete(lockFile);
                    // Each override file gets its earlier content back, or is deleted if there was
                    // none.
                    for (var i = 0; i < overrides.Length; i++)
                    {
                        if (saved[i] == null)
                        {
                            File.Delete(overrides[i]);
                        }
                        else
                        {
                            File.WriteAllText(overrides[i], saved[i]);
                        }
                    }
                }
            }
        }

        private static int FreePort()
        {
            // Port 0 lets the system pick an unused loopback port, which is read and then released
            // for the cloud program.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static long LogLength(string logFile)
        {
            // A missing log counts as length 0, so everything later written to it is read.
            return File.Exists(logFile) ? new FileInfo(logFile).Length : 0;
        }

        private static string LogSince(string logFile, long length)
        {
            if (!File.Exists(logFile))
            {
                return string.Empty;
            }

            // Sharing read, write and delete lets the log be read while the service still has it
            // open.
            using (var stream = new FileStream(logFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                // Math.Min keeps the start inside the file if the file has become shorter than the
                // recorded length.
                stream.Seek(Math.Min(length, stream.Length), SeekOrigin.Begin);
                return new StreamReader(stream).ReadToEnd();
            }
        }
    }
}
