/*
 * Identifies the tracked items for one partner by card code, email guid and database; the
 * constructor takes them in that order.
 */
namespace B1Outlook.Shared.Model.Request.Objects {
    public class AllTrackedRequest {
        public string CardCode { get; set; }
        public string EmailGuid { get; set; }
        public string Database { get; set; }

        public AllTrackedRequest(string cardCode, string emailGuid, string database)
        {
            CardCode = cardCode;
            EmailGuid = emailGuid;
            Database = database;
        }
        
        public AllTrackedRequest() {}
    }
}
