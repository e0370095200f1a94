/*
 * Carries a LinkedIn identifier alongside a card code, integer contact code and database string,
 * all publicly settable.
 */
namespace Common.Model
{
    public class LinkedInIdRequest
    {
        public string CardCode { get; set; }
        public int CntctCode { get; set; }
        public string Database { get; set; }
        public string LinkedInId { get; set; }
        /// <summary>
        /// Leaves the strings null and CntctCode zero until they are set.
        /// </summary>
        public LinkedInIdRequest()
        {
        }
        public LinkedInIdRequest(string cardCode, int cntctCode, string database, string linkedInId)
        {
            this.CardCode = cardCode;
            this.CntctCode = cntctCode;
            this.Database = database;
            this.LinkedInId = linkedInId;

        }
    }
}
