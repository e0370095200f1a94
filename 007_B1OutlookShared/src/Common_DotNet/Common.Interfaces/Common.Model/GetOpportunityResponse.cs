/*
 * Returns a sales opportunity transport object with its database name. The attribute routes the
 * interface-typed property through ConcreteTypeConverter with SalesOpportunityTransportObject,
 * since Json.NET cannot create an interface itself.
 */
using Elderix.Utilities.Serialization;
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model
{
    public class GetOpportunityResponse
    {
        public string Database { get; set; }

        [JsonConverter(typeof(ConcreteTypeConverter<SalesOpportunityTransportObject>))]
        public ISalesOpportunityTransportObject TransportObject { get; set; }

        public GetOpportunityResponse(string database, ISalesOpportunityTransportObject transportObject)
        {
            Database = database;
            TransportObject = transportObject;
        }

        public GetOpportunityResponse()
        {

        }
    }
}
