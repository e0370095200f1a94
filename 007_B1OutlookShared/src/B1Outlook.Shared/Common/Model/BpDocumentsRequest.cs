/*
 * Carries the database name, business partner code and document type that pick which documents to
 * list; the empty constructor leaves all three at their defaults.
 */
namespace Common.Model
{
    public class BpDocumentsRequest
    {
        public string DataBase { get; set; }
        public string CardCode { get; set; }
        public ObjectType ObjectType { get; set; }

        public BpDocumentsRequest(string dataBase, string cardCode, ObjectType objectType)
        {
            DataBase = dataBase;
            CardCode = cardCode;
            ObjectType = objectType;
        }

        public BpDocumentsRequest() { }
    }
}
