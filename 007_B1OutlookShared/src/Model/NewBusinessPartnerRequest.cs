/*
 * Wraps a business partner transport object for the database that the object itself names, so the
 * request and the object agree on the database at construction.
 */
using Common.Interfaces;
using Common.Interfaces.Model;

namespace Common.Model {
    public class NewBusinessPartnerRequest : ISingleDatabaseRequest {
        public string DatabaseToWorkWith { get; set; }
        public BusinessPartnerTransportObject BusinessPartnerTransportObject { get; set; }
        public TransferDataType TransferType { get; set; }

        /// <summary>
        /// Because of the null-conditional access, a null argument yields a null DatabaseToWorkWith
        /// instead of an exception.
        /// </summary>
        public NewBusinessPartnerRequest(BusinessPartnerTransportObject businessPartnerTransportObject) : this() {
            DatabaseToWorkWith = businessPartnerTransportObject?.Database;
            BusinessPartnerTransportObject = businessPartnerTransportObject;
        }

        public NewBusinessPartnerRequest() {
            TransferType = TransferDataType.NewBusinessPartner;
        }
    }
}
