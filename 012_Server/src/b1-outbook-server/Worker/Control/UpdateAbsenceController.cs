/*
 * Updates an absence registration by resolving connection details from the header and the
 * requested database, then handing the request's transport object to the DI API worker singleton.
 */
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using Newtonsoft.Json;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Model;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control
{
    public class UpdateAbsenceController : IDataUpdateController<IAbsenceRequest, IResponse>
    {
        public IResponse Update(HeaderPacket header, IAbsenceRequest request)
        {
            var connectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(header, request.DatabaseToWorkWith);
            DiApiWorkerController.Instance.UpdateAbsenceRegistration(connectionInformation, request.TransportObject);
            // Nothing here catches exceptions, so a failure in either call above propagates out of
            // Update; the empty Response only signals success.
            return new Response();
        }
    }
}
