/*
 * Sends an activity transport object to one database, tagged GetNewActivityData by the
 * parameterless constructor. The converter attribute names ActivityTransportObject as the concrete
 * type for the interface property.
 */
using Elderix.Utilities.Serialization;
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model
{
    public class GetNewActivityRequest : ISingleDatabaseRequest
    {
        public TransferDataType TransferType { get; set; }

        [JsonConverter(typeof(ConcreteTypeConverter<ActivityTransportObject>))]
        public IActivityTransportObject TransportObject { get; set; }

        public string DatabaseToWorkWith { get; set; }

        public GetNewActivityRequest(IActivityTransportObject transportObject) : this()
        {
            // Reads Database without a null check, so a null transport object throws
            // NullReferenceException here.
            DatabaseToWorkWith = transportObject.Database;
            TransportObject = transportObject;
        }

        public GetNewActivityRequest()
        {
            TransferType = TransferDataType.GetNewActivityData;
        }
    }
}
