/*
 * Updates a contact person through the shared DI API worker and replies with the contact code and
 * database.
 */
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using ServerComponent.Shared.Control;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control
{
    public class UpdateContactPersonController : IDataUpdateController<IContactUpdateRequest, IResponse>
    {
        public IResponse Update(HeaderPacket header, IContactUpdateRequest request)
        {
            // The database is taken from the contact transport object itself, not from a
            // request-level database field as in the other update controllers.
            var connectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(
                header, request.ContactPersonTransportObject.Database);

            DiApiWorkerController.Instance.UpdateContactPerson(connectionInformation,
                request.ContactPersonTransportObject);

            return new ContactUpdateResponse(request.ContactPersonTransportObject.ContactCode.ToString(),
                request.ContactPersonTransportObject.Database);
        }
    }
}
