/*
 * Wraps a list of DocumentAddress objects. The list is stored as given, without copying.
 */
using System.Collections.Generic;

namespace Common.Model {
    public class GetDocumentAddressResponse {
        public List<DocumentAddress> Addresses {
            get; set;
        }

        public GetDocumentAddressResponse(List<DocumentAddress> addresses) : this() {
            Addresses = addresses;
        }

        public GetDocumentAddressResponse() { }
    }
}
