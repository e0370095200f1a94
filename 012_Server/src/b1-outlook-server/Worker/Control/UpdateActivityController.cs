/*
 * Updates an activity through the DI API worker and returns its code as a string with the database
 * name. Before the update, newly added attachments are queued on an AttachmentsTimer under the
 * header's API key.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using Microsoft.Practices.ServiceLocation;
using Newtonsoft.Json;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Model;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control
{
    public class UpdateActivityController : IDataUpdateController<UpdateActivityRequest, UpdateActivityResponse>
    {
        private readonly AttachmentsTimer _timer;

        /// <summary>
        /// Without an injected timer, the instance from the service locator is used.
        /// </summary>
        public UpdateActivityController(AttachmentsTimer timer = null)
        {
            _timer = timer ?? ServiceLocator.Current.GetInstance<AttachmentsTimer>();
        }

        public UpdateActivityResponse Update(HeaderPacket header, UpdateActivityRequest request)
        {
            // A null attachment list makes this comparison false, so nothing is queued.
            if (request.ActivityTransportObject.Attachments?.Count > 0)
            {
                HandleAttachmentUploads(header.ApiKey, request.ActivityTransportObject.Attachments);
            }

            var connectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(header, request.DatabaseToWorkWith);
            DiApiWorkerController.Instance.UpdateActivity(connectionInformation, request.ActivityTransportObject);
            return new UpdateActivityResponse(request.ActivityTransportObject.ActivityCode.ToString(), request.DatabaseToWorkWith);
        }

        private void HandleAttachmentUploads(string apikey, List<IAttachmentModel> models)
        {
            // Only attachments marked New are queued, yet the timer is started for any non-empty
            // list.
            foreach (var file in models.Where(x => x.New))
            {
                _timer.AddFile(apikey, file);
            }
            _timer.StartTimer();
        }
    }
}
