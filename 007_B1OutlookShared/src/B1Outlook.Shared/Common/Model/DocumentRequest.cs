/*
 * Asks for one document by database, primary key and object type, with the transfer type always
 * preset to a document read.
 */
namespace Common.Model
{
    public class DocumentRequest : ISingleDatabaseRequest, IRequest
    {
        public TransferDataType TransferType { get; set; }
        public string DatabaseToWorkWith { get; set; }
        public int PrimaryKey { get; set; }
        public ObjectType ObjectType { get; set; }

        /// <summary>
        /// Chaining to the empty constructor first is what sets TransferType; without the chain
        /// this constructor would leave it at the enum's default.
        /// </summary>
        public DocumentRequest(string database, int primaryKey, ObjectType objectType) : this()
        {
            DatabaseToWorkWith = database;
            PrimaryKey = primaryKey;
            ObjectType = objectType;
        }

        public DocumentRequest()
        {
            TransferType = TransferDataType.ReadDocumentRequest;
        }
    }
}
