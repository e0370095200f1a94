/*
 * Adds an absence registration to one database. It resolves that database's connection information
 * from the header and hands the request's TransportObject to the DI API worker.
 */
using Common.Interfaces.Model;
using Common.Model;
using ServerComponent.Shared.Control;
using Connector.Web.Shared.Model;
using ServerComponent.Worker.Model;
using SBO.DataAccess;

namespace ServerComponent.Worker.Control
{
    public class AddAbsenceController : IDataAddController<IAbsenceRequest, IResponse>
    {
        public IResponse Add(HeaderPacket header, IAbsenceRequest request)
        {
            Shared.Model.SapConnectionInformation connectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(header, request.DatabaseToWorkWith);
            DiApiWorkerController.Instance.AddNewAbsenceRegistration(connectionInformation, request.TransportObject);

            // The response carries no key or other data from the added registration.
            return new Response();
        }

        public AddAbsenceController()
        {

        }
    }
}
