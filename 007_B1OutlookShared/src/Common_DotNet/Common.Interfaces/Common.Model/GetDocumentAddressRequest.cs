/*
 * Asks one database for an address of the given type for the business partner identified by
 * CardCode. The constructor stores its arguments as given and chains to the parameterless one,
 * which sets TransferType to GetDocumentAddress.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class GetDocumentAddressRequest : ISingleDatabaseRequest
    {
        public TransferDataType TransferType { get; set; }
        public string DatabaseToWorkWith { get; set; }
        public string CardCode { get; set; }
        public DocumentAddressType AddressType { get; set; }

        public GetDocumentAddressRequest(string database, string cardCode, DocumentAddressType addressType) : this()
        {
            DatabaseToWorkWith = database;
            CardCode = cardCode;
            AddressType = addressType;
        }

        public GetDocumentAddressRequest()
        {
            TransferType = TransferDataType.GetDocumentAddress;
        }
    }
}
