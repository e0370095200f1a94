/*
 * Holds the inputs for three create requests, each pairing a database name with a card code; the
 * document variant also carries a DisplayObjectType that chooses what kind of document to create.
 * Each class has a full constructor and an empty one, and every property has a public setter, so
 * instances can be filled either way.
 */
namespace B1ClientConnector.Shared.Model
{
    public class CreateActivityParams
    {
        public string Database { get; set; }
        public string CardCode { get; set; }

        public CreateActivityParams(string database, string cardCode)
        {
            Database = database;
            CardCode = cardCode;
        }
        public CreateActivityParams()
        {
        }
    }

    public class CreateOpportunityParams
    {
        public string Database { get; set; }
        public string CardCode { get; set; }

        public CreateOpportunityParams(string database, string cardCode)
        {
            Database = database;
            CardCode = cardCode;
        }
        public CreateOpportunityParams()
        {
        }
    }

    public class CreateDocumentParams
    {
        public string Database { get; set; }
        public string CardCode { get; set; }
        public DisplayObjectType ObjectType { get; set; }

        public CreateDocumentParams(string database, string cardCode, DisplayObjectType objectType)
        {
            Database = database;
            CardCode = cardCode;
            ObjectType = objectType;
        }
        public CreateDocumentParams()
        {
        }
    }
}
