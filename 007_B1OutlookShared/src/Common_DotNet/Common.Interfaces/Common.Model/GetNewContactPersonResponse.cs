/*
 * Returns a contact person transport object with its database name. Json.NET cannot create the
 * interface-typed property itself, so the attribute routes it through ConcreteTypeConverter with
 * ContactPersonTransportObject. It carries no TransferType.
 */
using Elderix.Utilities.Serialization;
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model
{
    public class GetNewContactPersonResponse
    {
        public string Database { get; set; }

        [JsonConverter(typeof(ConcreteTypeConverter<ContactPersonTransportObject>))]
        public IContactPersonTransportObject TransportObject { get; set; }

        public GetNewContactPersonResponse(string database, IContactPersonTransportObject transportObject)
        {
            Database = database;
            TransportObject = transportObject;
        }

        public GetNewContactPersonResponse()
        {
        }
    }
}
