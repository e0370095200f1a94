/*
 * Applies a user-defined field update through the DI API worker and answers with the database,
 * card code and contact person code taken from the request.
 */
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using ServerComponent.Shared.Control;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control
{
    public class UpdateUdfController : IDataUpdateController<IUdfUpdateRequest, IUdfUpdateResponse>
    {
        public IUdfUpdateResponse Update(HeaderPacket header, IUdfUpdateRequest request)
        {
            var connectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(
                header, request.DatabaseToWorkWith);

            // The connection resolved above is what the worker uses to reach the requested
            // database.
            DiApiWorkerController.Instance.UpdateUdf(connectionInformation, request);

            return new UdfUpdateResponse(request.DatabaseToWorkWith, request.CardCode, request.ContactPersonCode);
       }
    }
}
