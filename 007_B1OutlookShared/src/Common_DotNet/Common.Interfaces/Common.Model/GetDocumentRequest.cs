/*
 * Identifies an existing document by object type and primary key within one database. The
 * constructor takes the database as its last argument and chains to the parameterless one, which
 * sets TransferType to GetDocument.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class GetDocumentRequest : ISingleDatabaseRequest
    {
        public TransferDataType TransferType { get; set; }
        public ObjectType ObjectType { get; set; }
        public int PrimaryKey { get; set; }
        public string DatabaseToWorkWith { get; set; }

        public GetDocumentRequest(ObjectType objectType, int primaryKey, string database) : this()
        {
            ObjectType = objectType;
            PrimaryKey = primaryKey;
            DatabaseToWorkWith = database;
        }

        public GetDocumentRequest()
        {
            TransferType = TransferDataType.GetDocument;
        }
    }
}
