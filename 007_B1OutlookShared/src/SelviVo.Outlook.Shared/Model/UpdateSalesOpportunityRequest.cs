/*
 * Sends an updated sales opportunity to one database. It is tagged SalesOpportunityUpdate by the
 * parameterless constructor, which the two-argument constructor chains to.
 */
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model
{
    public class UpdateSalesOpportunityRequest : ISalesOpportunityRequest
    {
        public string DatabaseToWorkWith { get; set; }
        public TransferDataType TransferType { get; set; }
        /// <summary>
        /// The property is declared by interface, so this attribute routes Json.NET through a
        /// converter bound to SalesOpportunityTransportObject. Without it, deserializing the
        /// interface property would fail.
        /// </summary>
        [JsonConverter(typeof(Elderix.Utilities.Serialization.ConcreteTypeConverter<SalesOpportunityTransportObject>))]
        public ISalesOpportunityTransportObject SalesOpportunityTransportObject { get; set; }

        public UpdateSalesOpportunityRequest(string database, ISalesOpportunityTransportObject salesOpportunityTransportObject) : this()
        {
            DatabaseToWorkWith = database;
            SalesOpportunityTransportObject = salesOpportunityTransportObject;
        }

        public UpdateSalesOpportunityRequest()
        {
            TransferType = TransferDataType.SalesOpportunityUpdate;
        }
    }
}
