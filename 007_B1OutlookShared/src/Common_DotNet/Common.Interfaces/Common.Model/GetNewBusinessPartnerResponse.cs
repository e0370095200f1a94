/*
 * Returns a business partner transport object with its database name. Json.NET cannot create the
 * interface-typed property itself, so the attribute routes it through ConcreteTypeConverter with
 * BusinessPartnerTransportObject. It carries no TransferType.
 */
using Elderix.Utilities.Serialization;
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model
{
    public class GetNewBusinessPartnerResponse
    {
        public string Database { get; set; }

        [JsonConverter(typeof(ConcreteTypeConverter<BusinessPartnerTransportObject>))]
        public IBusinessPartnerTransportObject TransportObject { get; set; }

        public GetNewBusinessPartnerResponse(string database, IBusinessPartnerTransportObject transportObject)
        {
            Database = database;
            TransportObject = transportObject;
        }

        public GetNewBusinessPartnerResponse()
        {
        }
    }
}
