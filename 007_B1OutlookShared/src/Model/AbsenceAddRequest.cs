/*
 * Pairs one absence record with the database it targets. The AbsenceAdd transfer type is set in
 * the parameterless constructor, which the two-argument constructor chains to.
 */
using Elderix.Utilities.Serialization;
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model {
    public class AbsenceAddRequest : IAbsenceRequest {
        public string DatabaseToWorkWith { get; set; }

        /// <summary>
        /// The converter is given AbsenceInformation as the concrete type for this interface-typed
        /// property.
        /// </summary>
        [JsonConverter(typeof(ConcreteTypeConverter<AbsenceInformation>))]
        public IAbsenceInformation TransportObject { get; set; }

        public TransferDataType TransferType { get; set; }

        public AbsenceAddRequest(string database, AbsenceInformation transportObject) : this() {
            TransportObject = transportObject;
            DatabaseToWorkWith = database;
        }

        public AbsenceAddRequest() {
            TransferType = TransferDataType.AbsenceAdd;
        }
    }
}
