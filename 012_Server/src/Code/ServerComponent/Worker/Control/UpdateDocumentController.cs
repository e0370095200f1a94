/*
 * Sends a document request to the DI API worker over the connection resolved for its database,
 * then builds the response from the transfer object's DocEntry, DocNum and object type.
 */
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using ServerComponent.Shared.Control;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control
{
    public class UpdateDocumentController : IDataUpdateController<IDocumentRequest, IResponse>
    {
        public IResponse Update(HeaderPacket header, IDocumentRequest request)
        {
            var connectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(
                header, request.DatabaseToWorkWith);

            DiApiWorkerController.Instance.CallDiApi(connectionInformation, request);

            // These values are read from the request's transfer object after CallDiApi returns,
            // not from a return value of the call.
            return new Response(
                request.TransferObject.DocEntry.ToString(),
                request.TransferObject.DocNum.ToString(),
                request.DatabaseToWorkWith,
                request.TransferObject.ObjectType);
        }
    }
}
