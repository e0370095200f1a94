/*
 * Builds, for each requested database, the valid values for business partners. These are
 * qualification types from table OCQG as key/name pairs and the groups from
 * BusinessPartnerGroupController. Both sources are loaded once for all databases and then filtered
 * by Database for each entry.
 */
using System.Collections.Generic;
using System.Linq;
using Attachments;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using ServerComponent.Worker.Model;
using SBO.DataAccess;

namespace ServerComponent.Worker.Control
{
    public class BusinessPartnerValidValuesController : IDataGetController<BusinessPartnerValidValuesRequest, BusinessPartnerValidValuesResponse>
    {
        private readonly ValidValuesController _validValuesController;

        private readonly BusinessPartnerGroupController _businessPartnerGroupController;

        public BusinessPartnerValidValuesController(IDataLayerInstance dataLayerInstance)
        {
            _validValuesController = new ValidValuesController(dataLayerInstance);
            _businessPartnerGroupController = new BusinessPartnerGroupController(dataLayerInstance);
        }

        public BusinessPartnerValidValuesResponse Get(HeaderPacket header, BusinessPartnerValidValuesRequest request)
        {
            // Reads OCQG through the shared valid-values helper using its GroupCode and GroupName
            // columns.
            List<IKeyNameValidValue> qualificationTypes = _validValuesController.GetKeyNameValidValueList(request, "OCQG", "GroupCode", "GroupName");
            // The same request drives both queries, and the groups arrive already capped at 500
            // per database.
            BaseResponse<BpGroup> bpGroups = _businessPartnerGroupController.Get(header, request);
            List<BusinesPartnerValidValues> valuesList = new List<BusinesPartnerValidValues>();
            foreach (string database in request.DatabasesToGetDataFrom)
            {
                // A database without rows still gets an entry with empty lists.
                valuesList.Add(new BusinesPartnerValidValues(database, qualificationTypes.Where(x => x.Database == database).ToList(), bpGroups.Values.Where(x => x.Database == database).ToList()));
            }

            BusinessPartnerValidValuesResponse response = new BusinessPartnerValidValuesResponse(valuesList);
            return response;
        }
    }
}
