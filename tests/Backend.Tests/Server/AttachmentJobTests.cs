/*
 * Checks the attachment job. The server reads a company attachment from its attachments folder and
 * hands it to the subscription's attachment provider, here a FolderAttachmentProvider that writes
 * into a per-test temporary folder. Dispose removes that folder with its contents and hands back
 * _subscriptions.
 */
using System;
using System.IO;
using AttachmentStorage;
using Backend.Tests.Shared;
using Common.Model;
using ServerComponent.Shared.Control;
using Xunit;

namespace Backend.Tests.Server
{
    /// <summary>An attachment of the company is shared through the subscription's attachment provider.</summary>
    [Collection("Subscription file")]
    public class AttachmentJobTests : IDisposable
    {
        private readonly TestSubscriptions _subscriptions = new TestSubscriptions();
        /// <summary>
        /// A new GUID for each test instance keeps the upload folder distinct between runs.
        /// </summary>
        private readonly string _online = Path.Combine(Path.GetTempPath(), "online-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            _subscriptions.Dispose();
            if (Directory.Exists(_online))
            {
                Directory.Delete(_online, true);
            }
        }

        [Fact]
        public void AnAttachmentIsReadFromTheAttachmentsFolderAndUploaded()
        {
            var subscription = TestSubscriptions.HanaSubscription();
            subscription.AttachmentProvider = new FolderAttachmentProvider { Folder = _online };
            SubscriptionController.AddOrUpdateSubscriptionAndSave(TestSubscriptions.ApiKey, subscription);
            // The cache is cleared after the save, so the request below uses the subscription that
            // holds the folder provider.
            SubscriptionController.ClearCache();
            Directory.CreateDirectory("/tmp/crmfo-sbo-attachments");
            File.WriteAllText("/tmp/crmfo-sbo-attachments/Offer C20000.pdf", "offer");
            var attachment = new AttachmentModel { AbsEntry = 1, Line = 1, FullFilename = "Offer C20000.pdf" };

            var response = ServerRequests.Read<AttachmentResponse>(ServerRequests.Send(TransferDataType.Attachment, new AttachmentRequest(attachment, "SBODEMOUS")));

            Assert.Equal(AttachmentTransferStatus.Success, response.TransferStatus);
            Assert.Equal("offer", File.ReadAllText(Path.Combine(_online, "Offer C20000.pdf")));

            // An attachment line the company does not hold is refused, and no empty file is shared.
            var missing = new AttachmentModel { AbsEntry = 99, Line = 1, FullFilename = "None.pdf" };
            var refused = ServerRequests.Read<AttachmentResponse>(ServerRequests.Send(TransferDataType.Attachment, new AttachmentRequest(missing, "SBODEMOUS")));
            Assert.Equal(AttachmentTransferStatus.ProviderError, refused.TransferStatus);
            Assert.False(File.Exists(Path.Combine(_online, "None.pdf")));
        }
    }
}
