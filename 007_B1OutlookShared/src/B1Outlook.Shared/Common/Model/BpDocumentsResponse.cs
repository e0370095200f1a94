/*
 * Wraps a list of document summaries, keeping the caller's list itself; after the empty
 * constructor the list stays null.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class BpDocumentsResponse
    {
        public List<B1Document> B1Documents { get; set; }

        public BpDocumentsResponse(List<B1Document> b1Documents)
        {
            B1Documents = b1Documents;
        }

        public BpDocumentsResponse() { }
    }
}
