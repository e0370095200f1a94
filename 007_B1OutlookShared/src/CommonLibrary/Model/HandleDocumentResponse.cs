/*
 * Wraps the document payload returned for a document request; the empty constructor leaves it
 * null.
 */
using Common.Model;

namespace Common.Model
{
    public class HandleDocumentResponse
    {
        public DocumentTransportObject DocumentTransportObject { get; set; }

        public HandleDocumentResponse(DocumentTransportObject documentTransportObject)
        {
            DocumentTransportObject = documentTransportObject;
        }

        public HandleDocumentResponse()
        {
        }
    }
}
