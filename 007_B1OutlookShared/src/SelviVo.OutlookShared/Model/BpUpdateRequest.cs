/*
 * Sends a full business partner record for update, tagged BusinessPartnerUpdate.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class BpUpdateRequest : ISingleDatabaseRequest
    {
        public BusinessPartnerTransportObject BusinessPartnerTransportObject { get; set; }

        public BpUpdateRequest(BusinessPartnerTransportObject businessPartnerTransportObject) : this()
        {
            // The target database is read from the record itself. If the record is null, the
            // null-conditional operator makes DatabaseToWorkWith null instead of throwing.
            DatabaseToWorkWith = businessPartnerTransportObject?.Database;
            BusinessPartnerTransportObject = businessPartnerTransportObject;
        }

        public BpUpdateRequest()
        {
            TransferType = TransferDataType.BusinessPartnerUpdate;
        }

        public TransferDataType TransferType { get; set; }
        public string DatabaseToWorkWith { get; set; }
    }
}
