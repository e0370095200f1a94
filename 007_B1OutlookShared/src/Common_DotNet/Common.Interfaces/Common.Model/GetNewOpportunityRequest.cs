/*
 * Sends a sales opportunity transport object to one database, tagged GetNewOpportunityData. The
 * attribute names SalesOpportunityTransportObject as the concrete type for the interface property.
 */
using Elderix.Utilities.Serialization;
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model
{
    public class GetNewOpportunityRequest : ISingleDatabaseRequest
    {
        public TransferDataType TransferType { get; set; }

        [JsonConverter(typeof(ConcreteTypeConverter<SalesOpportunityTransportObject>))]
        public ISalesOpportunityTransportObject TransportObject { get; set; }

        public string DatabaseToWorkWith { get; set; }

        public GetNewOpportunityRequest(ISalesOpportunityTransportObject transportObject) : this()
        {
            // Reads Database without a null check, so a null transport object throws
            // NullReferenceException here.
            DatabaseToWorkWith = transportObject.Database;
            TransportObject = transportObject;
        }

        public GetNewOpportunityRequest()
        {
            TransferType = TransferDataType.GetNewOpportunityData;
        }
    }
}
