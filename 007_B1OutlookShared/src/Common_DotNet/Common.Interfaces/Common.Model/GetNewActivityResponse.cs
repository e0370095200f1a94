/*
 * Returns an activity transport object together with its database name. Json.NET cannot create the
 * interface-typed property itself, so the attribute routes it through ConcreteTypeConverter with
 * ActivityTransportObject. It carries no TransferType.
 */
using Elderix.Utilities.Serialization;
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model
{
    public class GetActivityResponse
    {
        public string Database { get; set; }

        [JsonConverter(typeof(ConcreteTypeConverter<ActivityTransportObject>))]
        public IActivityTransportObject TransportObject { get; set; }

        public GetActivityResponse(string database, IActivityTransportObject transportObject)
        {
            Database = database;
            TransportObject = transportObject;
        }

        public GetActivityResponse()
        {
        }
    }
}
