/*
 * Identifies a business partner by card code and type in one database, along with an email guid
 * and a filter saying which kinds of open objects to include.
 */
using B1Outlook.Shared.Model.Response.Objects;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class OpenObjectRequest {
        public string Database { get; set; }
        public string CardCode { get; set; }
        public BusinessPartnerType Type { get; set; }
        public string EmailGuid { get; set; }
        public OpenObjectRequestFilter Filter { get; set; }

        /// <summary>
        /// Stores all five values as given; the filter object is shared with the caller, not
        /// copied.
        /// </summary>
        public OpenObjectRequest(string database, string cardCode, BusinessPartnerType type, string emailGuid, OpenObjectRequestFilter filter)
        {
            Database = database;
            CardCode = cardCode;
            Type = type;
            EmailGuid = emailGuid;
            Filter = filter;
        }

        public OpenObjectRequest() {}
    }
}
