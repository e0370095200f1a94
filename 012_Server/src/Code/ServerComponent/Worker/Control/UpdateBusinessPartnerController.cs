/*
 * Handles a business partner update: it resolves the connection for the request's database from
 * the header, passes the partner object to the shared DI API worker, and answers with the
 * partner's card code and that database.
 */
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Model;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control
{
    public class UpdateBusinessPartnerController : IDataUpdateController<ISingleDatabaseRequest, IResponse>
    {
        public IResponse Update(HeaderPacket header, ISingleDatabaseRequest request)
        {
            // The cast throws InvalidCastException when the request is an ISingleDatabaseRequest
            // implementation other than BpUpdateRequest.
            var updateBpRequest = (BpUpdateRequest)request;
            var connectionInformation =
                SubscriptionController.GetConnectionInformationFromRequestAndDatabase(
                    header, updateBpRequest.DatabaseToWorkWith);

            DiApiWorkerController.Instance.UpdateBusinessPartner(connectionInformation,
                updateBpRequest.BusinessPartnerTransportObject);

            return new UpdateBusinessPartnerResponse(
                updateBpRequest.BusinessPartnerTransportObject.CardCode, updateBpRequest.DatabaseToWorkWith);
        }
    }
}
