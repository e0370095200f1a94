/*
 * Pairs a database name and a transfer data type with the document payload to act on, as one
 * request object.
 */
using Common.Model;

namespace Common.Model
{
    public class HandleDocumentRequest
    {
        public string Database { get; set; }
        public TransferDataType TransferDataType { get; set; }
        public DocumentTransportObject DocumentTransportObject { get; set; }

        public HandleDocumentRequest(string database, TransferDataType transferDataType, DocumentTransportObject documentTransportObject)
        {
            Database = database;
            TransferDataType = transferDataType;
            DocumentTransportObject = documentTransportObject;
        }

        /// <summary>
        /// Leaves every property at its type's default until it is set through the setters.
        /// </summary>
        public HandleDocumentRequest()
        {
        }
    }
}
