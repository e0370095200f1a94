/*
 * Carries a sales opportunity transport object and its target database as a request tagged
 * TransferSalesOpportunity. The two-argument constructor chains to the parameterless one, so the
 * tag is set on either path.
 */
using Elderix.Utilities.Serialization;
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model
{
    public class AddSalesOpportunityRequest : ISalesOpportunityRequest
    {

        public string DatabaseToWorkWith { get; set; }
        public TransferDataType TransferType { get; set; }
        /// <summary>
        /// The property is typed as an interface, so deserialization goes through the converter
        /// given the concrete transport class.
        /// </summary>
        [JsonConverter(typeof(ConcreteTypeConverter<SalesOpportunityTransportObject>))]
        public ISalesOpportunityTransportObject SalesOpportunityTransportObject { get; set; }

        public AddSalesOpportunityRequest(string database, ISalesOpportunityTransportObject salesOpportunityTransportObject) : this()
        {
            DatabaseToWorkWith = database;
            SalesOpportunityTransportObject = salesOpportunityTransportObject;
        }

        public AddSalesOpportunityRequest()
        {
            TransferType = TransferDataType.TransferSalesOpportunity;
        }
    }
}
