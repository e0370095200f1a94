/*
 * Adds an activity through the DI API worker, first queuing its new attachments with the shared
 * AttachmentsTimer. Add hands each attachment marked New to the timer under the header's API key
 * and starts the timer. It then resolves the connection for the request's database, creates the
 * activity, and wraps the returned code, the database, the activity type text and the remarks in
 * the response.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using Microsoft.Practices.ServiceLocation;
using ServerComponent.Shared.Control;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control
{
    public class AddActivityController : IDataAddController<NewActivityRequest, NewActivityResponse>
    {
        private readonly AttachmentsTimer _timer;

        /// <summary>
        /// A null timer falls back to the service locator, which ServerModule registers as a single
        /// instance.
        /// </summary>
        public AddActivityController(AttachmentsTimer timer = null)
        {
            _timer = timer ?? ServiceLocator.Current.GetInstance<AttachmentsTimer>();
        }

        public NewActivityResponse Add(HeaderPacket header, NewActivityRequest request)
        {
            // "?.Count > 0" is false for a null or empty list, so no timer work happens then.
            if (request.ActivityTransportObject.Attachments?.Count > 0)
            {
                HandleAttachmentUploads(header.ApiKey, request.ActivityTransportObject.Attachments);
            }

            var connectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(header, request.DatabaseToWorkWith);
            var code = DiApiWorkerController.Instance.AddNewActivity(connectionInformation, request.ActivityTransportObject);
            return new NewActivityResponse(code, request.DatabaseToWorkWith,
                new B1ActivityForSalesOpportunity(code, request.ActivityTransportObject.Activity.ToString(), request.ActivityTransportObject.Remarks));
        }

        private void HandleAttachmentUploads(string apikey, List<IAttachmentModel> models)
        {
            foreach (var file in models.Where(x => x.New))
            {
                _timer.AddFile(apikey, file);
            }
            // Started even when no attachment was New, for example when every file already
            // existed.
            _timer.StartTimer();
        }
    }
}
