/*
 * Asks one database for a new document of the given object type for the business partner in
 * CardCode, optionally tied to a contact person. Chaining to the parameterless constructor sets
 * TransferType to AddDocument.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class GetNewDocumentRequest : ISingleDatabaseRequest
    {
        public TransferDataType TransferType { get; set; }
        public ObjectType ObjectType { get; set; }
        public string CardCode { get; set; }
        public string DatabaseToWorkWith { get; set; }
        public int ContactPersonCode { get; set; }

        /// <summary>
        /// When the caller omits contactPersonCode, it defaults to 0, the same value a
        /// parameterless instance holds.
        /// </summary>
        public GetNewDocumentRequest(ObjectType objectType, string cardCode, string database, int contactPersonCode = 0) : this()
        {
            ObjectType = objectType;
            CardCode = cardCode;
            DatabaseToWorkWith = database;
            ContactPersonCode = contactPersonCode;
        }

        public GetNewDocumentRequest()
        {
            TransferType = TransferDataType.AddDocument;
        }
    }
}
