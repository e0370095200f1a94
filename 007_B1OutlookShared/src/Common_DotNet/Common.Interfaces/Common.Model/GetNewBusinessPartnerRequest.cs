/*
 * Sends a business partner transport object to one database, tagged GetNewBusinessPartner. The
 * target database is copied from the transport object, and the attribute names
 * BusinessPartnerTransportObject as the concrete type for the interface property.
 */
using Elderix.Utilities.Serialization;
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model
{
    public class GetNewBusinessPartnerRequest : ISingleDatabaseRequest
    {
        public TransferDataType TransferType { get; set; }

        [JsonConverter(typeof(ConcreteTypeConverter<BusinessPartnerTransportObject>))]
        public IBusinessPartnerTransportObject TransportObject { get; set; }

        public string DatabaseToWorkWith { get; set; }

        public GetNewBusinessPartnerRequest(IBusinessPartnerTransportObject transportObject) : this()
        {
            // The null-conditional read means a null transport object gives a null
            // DatabaseToWorkWith instead of throwing.
            DatabaseToWorkWith = transportObject?.Database;
            TransportObject = transportObject;
        }

        public GetNewBusinessPartnerRequest()
        {
            TransferType = TransferDataType.GetNewBusinessPartner;
        }
    }
}
