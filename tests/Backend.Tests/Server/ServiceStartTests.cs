using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Backend.Tests.Shared;
using Backend.Tests.Worker;
using Common.Model;
using Connector.Web.Shared.Control;
using Connector.Web.Shared.Model;
using Newtonsoft.Json;
using ServerComponent.Worker;
using Xunit;

namespace Backend.Tests.Server
{
    /// <summary>
    /// The server's start (JOBS.md S1) as the service runs it: Main.Start with the DI worker running, the cloud
    /// stand-in reached through the override files, and the self host on the advanced settings' HosterPort.
    /// </summary>
    [Collection("Subscription file")]
    public class ServiceStartTests : IClassFixture<DiApiWorkerTests.RunningWorker>
    {
        private static readonly string LogFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Eventlog", "Eventlog.txt");

        [Fact]
        public void WithoutASubscriptionTheServerLogsThatItCouldNotStart()
        {
            var logged = LogLength();
            using (new TestSubscriptions())
            {
                new Main().Start();
            }

            Assert.Contains("Could not start: CRM for Outlook Server as no subscription was found", LogSince(logged));
        }

        [Fact]
        public async Task WithASubscriptionTheServerConnectsToTheCloudIsRefusedAndListens()
        {
            var port = FreePort();
            var outputFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
            var common = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            var overrides = new[] { Path.Combine(common, "OVERRIDDEN_CRMFO_CLOUD_URL.txt"), Path.Combine(common, "OVERRIDDEN_CRMFO_PORTAL_URL.txt") };
            var saved = Array.ConvertAll(overrides, x => File.Exists(x) ? File.ReadAllText(x) : null);
            var cloud = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(outputFolder, "CloudStandIn.exe") + "\" --url http://127.0.0.1:" + port + "/")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            var main = new Main();
            try
            {
                File.WriteAllText(overrides[0], "http://127.0.0.1:" + port + "/");
                File.WriteAllText(overrides[1], "http://127.0.0.1:" + port + "/portal/");
                var logged = LogLength();

                var start = Task.Run(() => main.Start());
                var deadline = DateTime.UtcNow.AddSeconds(120);
                while (!LogSince(logged).Contains("Could not subscribe as server: This server is not approved for the subscription " + TestSubscriptions.ApiKey))
                {
                    Assert.True(DateTime.UtcNow < deadline && !start.IsFaulted && !cloud.HasExited, "No refusal logged: " + LogSince(logged));
                    Thread.Sleep(500);
                }

                // The self host starts beside the subscription; it answers a version handshake.
                string reply = null;
                for (var attempt = 0; reply == null; attempt++)
                {
                    try
                    {
                        using (var client = new WebClient())
                        {
                            reply = client.UploadString("http://127.0.0.1:8733/", ServerRequests.Packet(TransferDataType.ValidateVersions, new VersionRequest()));
                        }
                    }
                    catch (WebException) when (attempt < 20)
                    {
                        await Task.Delay(500);
                    }
                }

                var packet = JsonConvert.DeserializeObject<HeaderPacket>(reply);
                Assert.Equal(151, ServerRequests.Read<VersionResponse>(ResponseController.GetRequestFromString(packet.Data)).ServerVersion);
            }
            finally
            {
                main.Stop();
                if (!cloud.HasExited)
                {
                    cloud.Kill();
                }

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

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static long LogLength()
        {
            return File.Exists(LogFile) ? new FileInfo(LogFile).Length : 0;
        }

        private static string LogSince(long length)
        {
            using (var stream = new FileStream(LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                stream.Seek(Math.Min(length, stream.Length), SeekOrigin.Begin);
                return new StreamReader(stream).ReadToEnd();
            }
        }
    }
}
