/*
 * Wraps a contact person transport object, taking the target database from that object. The
 * chained parameterless constructor tags the request with NewContactInformation.
 */
using Elderix.Utilities.Serialization;
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model {
    public class NewContactRequest : INewContactRequest {
        public string DatabaseToWorkWith { get; set; }

        [JsonConverter(typeof(ConcreteTypeConverter<ContactPersonTransportObject>))]
        public IContactPersonTransportObject ContactPersonTransportObject { get; set; }

        public TransferDataType TransferType { get; set; }

        /// <summary>
        /// The argument is dereferenced directly, so a null argument throws NullReferenceException.
        /// </summary>
        public NewContactRequest(IContactPersonTransportObject contactPersonTransportObject) : this() {
            DatabaseToWorkWith = contactPersonTransportObject.Database;
            ContactPersonTransportObject = contactPersonTransportObject;
        }

        public NewContactRequest() {
            TransferType = TransferDataType.NewContactInformation;
        }
    }
}
