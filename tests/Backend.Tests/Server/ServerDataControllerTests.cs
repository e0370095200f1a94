/*
 * Checks the server's request dispatch through ServerRequests.Send. The test subscription is
 * written before each test, and the earlier subscription file is restored after it by the
 * TestSubscriptions field.
 */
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

            // The response echoes the transfer type of the request it answers.
            Assert.Equal((int)TransferDataType.ValidateVersions, response.TransferDataType);
            Assert.Equal(151, ServerRequests.Read<VersionResponse>(response).ServerVersion);
        }

        [Fact]
        public void ARequestWhoseControllerFailsComesBackAsAnErrorNamingIt()
        {
            // SBONOSUCH is not a database of the test subscription, so the controller handling
            // this request fails.
            var request = new BusinessPartnerInformationRequest("SBONOSUCH", "C20000");

            var response = ServerRequests.Send(TransferDataType.BusinessPartnerInformationRequest, request);

            Assert.Equal(ResponseStatus.Error, response.ResponseStatus);
            Assert.Contains("SBONOSUCH", response.ErrorMessage);
            // On an error, ResponseObject holds the request's JSON instead of an answer. The
            // comparison holds because Packet serialized the request with the same default
            // settings.
            Assert.Equal(JsonConvert.SerializeObject(request), response.ResponseObject);
        }
    }
}
