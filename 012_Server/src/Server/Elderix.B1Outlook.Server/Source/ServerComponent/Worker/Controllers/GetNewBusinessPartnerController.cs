/*
 * Completes the business partner transport object from the request as a new-partner template and
 * returns it. The OCRD UDFs are attached empty with their defaults, the database and the company's
 * local currency are set, and the salesperson code is set to -1.
 */
using System.Linq;
using ServerComponent.Worker.Model;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using SBO.DataAccess;

namespace ServerComponent.Worker.Control
{

    public class GetNewBusinessPartnerController : IDataGetController<GetNewBusinessPartnerRequest, GetNewBusinessPartnerResponse>
    {

        private IDataLayerInstance _dataLayerInstance;
        private GetUdfControllerLegacy _getUdfController;

        public GetNewBusinessPartnerController(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _getUdfController = new GetUdfControllerLegacy(_dataLayerInstance);
        }

        public GetNewBusinessPartnerResponse Get(HeaderPacket header, GetNewBusinessPartnerRequest request)
        {
            var transportObject = request.TransportObject;

            var udfExs = _getUdfController.Get(header, new UdfsRequest(request.DatabaseToWorkWith, "OCRD")).Udfs
                    .Values
                    .Select(x => x.GetAsEmptyUdfExWithDefaultValue())
                    .ToList();

            transportObject.UdfExs = udfExs;
            transportObject.Database = request.DatabaseToWorkWith;
            transportObject.Currency = GetLocalCurrency(request.DatabaseToWorkWith);
            transportObject.SalespersonCode = -1;

            return new GetNewBusinessPartnerResponse(request.DatabaseToWorkWith, transportObject);
        }

        private string GetLocalCurrency(string database)
        {
            // Takes MainCurncy from the first OADM row, with closing brackets in the database name
            // doubled to keep it inside the [ ] quoting.
            return _dataLayerInstance.GetValueAsString(new DataLayerCommand("SELECT TOP 1 MainCurncy FROM[" + database?.Replace("]", "]]") + "].dbo.OADM"));
        }

    }
}
