/*
 * Asks for performance data of one business partner, given by type and card code in one database,
 * along with a list of permissions.
 */
using System.Collections.Generic;
using B1Outlook.Shared.Model.Shared;
using B1Outlook.Shared.Model.Response.Objects;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class PerformanceDataRequest {
        public BusinessPartnerType BusinessPartnerType { get; set; }
        public string CardCode { get; set; }
        public string Database { get; set; }
        public List<Permissions> Permissions { get; set; }

        /// <summary>
        /// Assigns the four arguments directly; the permissions list is shared with the caller, not
        /// copied, and none of the values is checked.
        /// </summary>
        public PerformanceDataRequest(BusinessPartnerType businessPartnerType, string cardCode,
            string database, List<Permissions> permissions)
        {
            BusinessPartnerType = businessPartnerType;
            CardCode = cardCode;
            Database = database;
            Permissions = permissions;
        }

        public PerformanceDataRequest() {}
    }
}
