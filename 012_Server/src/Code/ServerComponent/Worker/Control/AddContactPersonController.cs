/*
 * Creates a contact person through the DI API worker. The connection is chosen by the database
 * held inside the contact person transport object, not by a request-level field. The response
 * carries an empty string plus that database, since no value from the worker call is used.
 */
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using ServerComponent.Shared.Control;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control
{
    public class AddContactPersonController : IDataAddController<INewContactRequest, IResponse>
    {
        public IResponse Add(HeaderPacket header, INewContactRequest request)
        {
            var connectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(
                header, request.ContactPersonTransportObject.Database);

            DiApiWorkerController.Instance.NewContactPerson(connectionInformation,
                request.ContactPersonTransportObject);

            return new NewContactResponse(string.Empty, request.ContactPersonTransportObject.Database);
        }
    }
}
