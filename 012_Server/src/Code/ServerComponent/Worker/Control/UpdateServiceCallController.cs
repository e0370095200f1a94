/*
 * Runs a service call update through the DI API worker for the request's database and replies with
 * the call id and that database.
 */
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using ServerComponent.Shared.Control;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control
{
    public class UpdateServiceCallController : IDataUpdateController<IUpdateServiceCallRequest, IResponse>
    {
        public IResponse Update(HeaderPacket header, IUpdateServiceCallRequest request)
        {
            var connectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(
                header, request.DatabaseToWorkWith);

            DiApiWorkerController.Instance.CallDiApi(connectionInformation, request);

            // The call id is read from the request's transport object after the worker call
            // returns.
            return new UpdateServiceCallResponse(
                request.ServiceCallTransportObject.ServiceCallCallId.ToString(), request.DatabaseToWorkWith);
        }
    }
}
