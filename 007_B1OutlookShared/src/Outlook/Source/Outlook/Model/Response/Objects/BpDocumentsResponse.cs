/*
 * Wraps a list of B1Document items in B1Documents; the empty constructor leaves it null, and the
 * other keeps the given list reference.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using System.Collections.Generic;

    using B1Outlook.Shared.Model.Shared;

    public class BpDocumentsResponse
    {
        public List<B1Document> B1Documents { get; set; }

        public BpDocumentsResponse(List<B1Document> b1Documents)
        {
            this.B1Documents = b1Documents;
        }

        public BpDocumentsResponse()
        {
        }
    }
}
