/*
 * Deletes an activity by resolving the connection for the request's database and passing the whole
 * request to the DI API worker's CallDiApi, whose DiApiCallResult is returned to the caller
 * unchanged.
 */
using Common.Model;
using Connector.Web.Shared.Model;
using ServerComponent.Shared.Control;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control
{
    public class DeleteActivityController : IDataDeleteController<DeleteActivityRequest, DiApiCallResult>
    {
        public DiApiCallResult Delete(HeaderPacket header, DeleteActivityRequest request)
        {
            var connectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(
                header, request.DatabaseToWorkWith);

            return DiApiWorkerController.Instance.CallDiApi(connectionInformation, request);
        }
    }
}
