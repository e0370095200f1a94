/*
 * Sends a contact person transport object to one database, tagged GetNewContactPerson. The target
 * database is copied from the transport object, and the attribute names
 * ContactPersonTransportObject as the concrete type for the interface property.
 */
using Elderix.Utilities.Serialization;
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model
{
    public class GetNewContactPersonRequest : ISingleDatabaseRequest
    {
        public TransferDataType TransferType { get; set; }

        [JsonConverter(typeof(ConcreteTypeConverter<ContactPersonTransportObject>))]
        public IContactPersonTransportObject TransportObject { get; set; }

        public string DatabaseToWorkWith { get; set; }

        public GetNewContactPersonRequest(IContactPersonTransportObject transportObject) : this()
        {
            // The null-conditional read means a null transport object gives a null
            // DatabaseToWorkWith instead of throwing.
            DatabaseToWorkWith = transportObject?.Database;
            TransportObject = transportObject;
        }

        public GetNewContactPersonRequest()
        {
            TransferType = TransferDataType.GetNewContactPerson;
        }
    }
}
