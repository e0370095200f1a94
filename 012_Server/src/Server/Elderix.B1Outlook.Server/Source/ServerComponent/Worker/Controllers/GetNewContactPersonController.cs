/*
 * Fills the contact person from the request as a new-contact template. The OCPR UDFs are attached
 * empty with their defaults, gender is set to Unknown, and the owning business partner is loaded
 * by CardCode and attached.
 */
using System.Linq;
using ServerComponent.Worker.Model;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using SBO.DataAccess;

namespace ServerComponent.Worker.Control
{

    public class GetNewContactPersonController : IDataGetController<GetNewContactPersonRequest, GetNewContactPersonResponse>
    {

        private GetUdfControllerLegacy _getUdfControllers;
        private readonly IDataLayerInstance _dataLayerInstance;

        public GetNewContactPersonController(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _getUdfControllers = new GetUdfControllerLegacy(dataLayerInstance);
        }

        public GetNewContactPersonResponse Get(HeaderPacket header, GetNewContactPersonRequest request)
        {
            var udfExs = _getUdfControllers.Get(header, new UdfsRequest(request.DatabaseToWorkWith, "OCPR")).Udfs
                    .Values
                    .Select(x => x.GetAsEmptyUdfExWithDefaultValue())
                    .ToList();

            var contactPerson = request.TransportObject;

            contactPerson.UdfExs = udfExs;
            contactPerson.Gender = Gender.Unknown;

            // A new GetBusinessPartnerController is built on each call over the same data layer
            // instance. Its lookup uses contactPerson.CardCode exactly as sent in the request.
            GetBusinessPartnerController businessPartnerController = new GetBusinessPartnerController(_dataLayerInstance);

            BusinessPartnerInformationResponse response = businessPartnerController.Get(
                header, 
                new BusinessPartnerInformationRequest(request.DatabaseToWorkWith, contactPerson.CardCode));

            contactPerson.BusinessPartner = response.BusinessPartnerTransportObject;

            GetNewContactPersonResponse res = new GetNewContactPersonResponse(request.DatabaseToWorkWith, contactPerson);

            return res;
        }

    }
}
