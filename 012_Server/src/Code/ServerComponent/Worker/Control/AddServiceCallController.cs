/*
 * Adds a service call by passing the whole request to the DI API worker's generic CallDiApi over
 * the connection for the request's database. It answers with the new primary key from the call
 * result, as a string, together with the database name.
 */
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using ServerComponent.Shared.Control;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control
{
    public class AddServiceCallController : IDataAddController<INewServiceCallRequest, IResponse>
    {
        public IResponse Add(HeaderPacket header, INewServiceCallRequest request)
        {
            var connectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(
                header, request.DatabaseToWorkWith);

            var result = DiApiWorkerController.Instance.CallDiApi(connectionInformation, request);

            return new NewServiceCallResponse(result.GetNewPrimaryKeyAsString(), request.DatabaseToWorkWith);
        }
    }
}
