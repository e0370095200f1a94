/*
 * Identifies one business partner by CardCode in one named database. The parameterless constructor
 * fixes the transfer type to GetBusinessPartnerInfo, and the two-argument constructor chains to
 * it, so both construction paths carry that value.
 */
using Common.Interfaces.Model;

namespace Common.Model {
    public class BusinessPartnerInformationRequest : ISingleDatabaseRequest {
        public TransferDataType TransferType { get; set; }
        public string DatabaseToWorkWith { get; set; }
        public string CardCode { get; set; }

        public BusinessPartnerInformationRequest(string databaseToGetDataFrom, string cardCode) : this() {
            DatabaseToWorkWith = databaseToGetDataFrom;
            CardCode = cardCode;
        }

        public BusinessPartnerInformationRequest() {
            TransferType = TransferDataType.GetBusinessPartnerInfo;
        }
    }
}
