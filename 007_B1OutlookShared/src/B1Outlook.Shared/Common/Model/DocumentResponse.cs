/*
 * Wraps one document transport object, keeping the reference passed in; the empty constructor
 * leaves it null.
 */
namespace Common.Model
{
    public class DocumentResponse
    {
        public DocumentTransportObject DocumentTransportObject { get; set; }

        public DocumentResponse(DocumentTransportObject documentTransportObject)
        {
            DocumentTransportObject = documentTransportObject;
        }

        public DocumentResponse()
        {
        }
    }
}
