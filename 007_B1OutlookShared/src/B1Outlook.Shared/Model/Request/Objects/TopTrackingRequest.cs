/*
 * Names a business partner by CardCode within a database, using public fields rather than
 * properties.
 */
namespace B1Outlook.Shared.Model.Request.Objects
{
    public class TopTrackingRequest
    {
        public string CardCode;
        public string Database;

        public TopTrackingRequest(string cardCode, string database)
        {
            CardCode = cardCode;
            Database = database;
        }

        public TopTrackingRequest()
        {
        }
    }
}
