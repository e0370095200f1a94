/*
 * Returns one sales opportunity with its database; neither constructor sets defaults.
 */
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model
{
    public class ExistingSalesOpportunityResponse
    {
        public string Database { get; set; }
        /// <summary>
        /// The interface-typed property is routed through a converter bound to
        /// SalesOpportunityTransportObject, so Json.NET can build it.
        /// </summary>
        [JsonConverter(typeof(Elderix.Utilities.Serialization.ConcreteTypeConverter<SalesOpportunityTransportObject>))]
        public ISalesOpportunityTransportObject SalesOpportunityTransportObject { get; set; }

        public ExistingSalesOpportunityResponse(string database, ISalesOpportunityTransportObject salesOpportunityTransportObject)
        {
            Database = database;
            SalesOpportunityTransportObject = salesOpportunityTransportObject;
        }

        public ExistingSalesOpportunityResponse()
        {

        }
    }
}
