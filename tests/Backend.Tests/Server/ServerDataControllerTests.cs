using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Backend.Tests.Shared;
using Common.Model;
using Connector.Web.Shared.Control;
using Connector.Web.Shared.Model;
using Newtonsoft.Json;
using ServerComponent.Shared.Control;
using ServerComponent.Worker.SelfHoster;
using Xunit;

namespace Backend.Tests.Server
{
    // The server component's dispatch (ServerDataController) and its local-LAN self host.
    [Collection("Subscription file")]
    public class ServerDataControllerTests : IDisposable
    {
        private readonly TestSubscriptions _subscriptions = new TestSubscriptions();

        public ServerDataControllerTests()
        {
            SubscriptionController.AddOrUpdateSubscriptionAndSave(TestSubscriptions.ApiKey, TestSubscriptions.HanaSubscription());
        }

        public void Dispose()
        {
            _subscriptions.Dispose();
        }

        [Fact]
        public void TheVersionHandshakeAnswersWithTheServerVersion()
        {
            var response = ServerRequests.Send(TransferDataType.ValidateVersions, new VersionRequest());

            Assert.Equal((int)TransferDataType.ValidateVersions, response.TransferDataType);
            Assert.Equal(151, ServerRequests.Read<VersionResponse>(response).ServerVersion);
        }

        [Fact]
        public void ARequestWhoseControllerFailsComesBackAsAnErrorNamingIt()
        {
            var request = new BusinessPartnerInformationRequest("SBONOSUCH", "C20000");

            var response = ServerRequests.Send(TransferDataType.BusinessPartnerInformationRequest, request);

            Assert.Equal(ResponseStatus.Error, response.ResponseStatus);
            Assert.Contains("SBONOSUCH", response.ErrorMessage);
            Assert.Equal(JsonConvert.SerializeObject(request), response.ResponseObject);
        }

        [Fact]
        public async Task TheSelfHostAnswersAPostedPacket()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            ServerRequests.EnsureServiceLocator();
            var selfHost = new SelfHostController(port);
            var running = Task.Run(() => selfHost.StartListining());
            try
            {
                string reply = null;
                for (var attempt = 0; reply == null; attempt++)
                {
                    try
                    {
                        using (var client = new WebClient())
                        {
                            reply = client.UploadString($"http://127.0.0.1:{port}/", ServerRequests.Packet(TransferDataType.ValidateVersions, new VersionRequest()));
                        }
                    }
                    catch (WebException) when (attempt < 20)
                    {
                        await Task.Delay(100);
                    }
                }

                var packet = JsonConvert.DeserializeObject<HeaderPacket>(reply);
                Assert.Equal(TestSubscriptions.ApiKey, packet.ApiKey);
                Assert.Equal(151, ServerRequests.Read<VersionResponse>(ResponseController.GetRequestFromString(packet.Data)).ServerVersion);
            }
            finally
            {
                selfHost.Stop();
                await running;
            }
        }
    }
}
