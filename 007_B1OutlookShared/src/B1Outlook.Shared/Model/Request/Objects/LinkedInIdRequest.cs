/*
 * Ties a LinkedIn identifier to one contact, addressed by card code, contact code and database
 * name.
 */
using System;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class LinkedInIdRequest {
        public String CardCode { get; set; }
        public int CntctCode { get; set; }
        public String Database { get; set; }
        public String LinkedInId { get; set; }
        
        /// <summary>
        /// Leaves the strings null and CntctCode zero until the properties are set.
        /// </summary>
        public LinkedInIdRequest() {}

        /// <summary>
        /// Stores all four values as given, without validation.
        /// </summary>
        public LinkedInIdRequest(string cardCode, int cntctCode, string database, string linkedInId)
        {
            CardCode = cardCode;
            CntctCode = cntctCode;
            Database = database;
            LinkedInId = linkedInId;
        }
    }
}
