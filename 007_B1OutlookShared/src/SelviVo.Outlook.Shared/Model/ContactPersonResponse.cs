/*
 * Returns one contact person from a database, tagged ObjectType.ContactPerson by the parameterless
 * constructor that the two-argument constructor chains to. The transport object is declared by
 * interface, so its attribute gives Json.NET a converter bound to the concrete class. Neither
 * constructor sets Code or DisplayCode.
 */
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model
{
    public class ContactPersonResponse : IContactPersonResponse
    {
        [JsonConverter(typeof(Elderix.Utilities.Serialization.ConcreteTypeConverter<ContactPersonTransportObject>))]
        public IContactPersonTransportObject ContactPersonTransportObject { get; set; }
        public string Code { get; set; }
        public string DisplayCode { get; set; }
        public string Database { get; set; }
        public ObjectType ObjectType { get; set; }

        public ContactPersonResponse(string database, IContactPersonTransportObject contactPersonTransportObject) : this()
        {
            Database = database;
            ContactPersonTransportObject = contactPersonTransportObject;
        }

        public ContactPersonResponse()
        {
            ObjectType = ObjectType.ContactPerson;
        }
    }
}
