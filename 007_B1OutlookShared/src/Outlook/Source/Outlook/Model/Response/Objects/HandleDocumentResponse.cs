/*
 * Wraps a single DocumentTransportObject; the empty constructor leaves it null, and the other
 * keeps the given reference.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using B1Outlook.Shared.Model.Shared;
    public class HandleDocumentResponse
    {
        public DocumentTransportObject DocumentTransportObject { get; set; }

        public HandleDocumentResponse(DocumentTransportObject documentTransportObject)
        { this.DocumentTransportObject = documentTransportObject; }

        public HandleDocumentResponse()
        {
        }
    }
}
