/*
 * Identifies one business partner by card code and database, with an object type that picks the
 * kind of document wanted.
 */
using B1Outlook.Shared.Model.Response.Objects;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class BpDocumentsRequest {
        public string DataBase { get; set; }
        public string CardCode { get; set; }
        public ObjectType ObjectType { get; set; }

        public BpDocumentsRequest(string dataBase, string cardCode, ObjectType objectType) {
            DataBase = dataBase;
            CardCode = cardCode;
            ObjectType = objectType;
        }

        public BpDocumentsRequest() {}
    }
}
