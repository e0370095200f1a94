/*
 * Creates a business partner: resolves the SAP connection for the header and the request's
 * database, has the DI API worker add the partner, and returns the card code it gives back,
 * together with the database name, in a NewBusinessPartnerResponse.
 */
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using ServerComponent.Shared.Control;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control
{
    public class AddBusinessPartnerController : IDataAddController<NewBusinessPartnerRequest, IResponse>
    {
        public IResponse Add(HeaderPacket header, NewBusinessPartnerRequest request)
        {
            var connectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(
                header, request.DatabaseToWorkWith);

            var cardCode = DiApiWorkerController.Instance.AddBusinessPartner(connectionInformation,
                request.BusinessPartnerTransportObject);

            return new NewBusinessPartnerResponse(request.DatabaseToWorkWith, cardCode);
        }
    }
}
