/*
 * Pairs absence information with the database it targets. TransferType becomes
 * TransferAbsenceInformation because the full constructor chains to the parameterless one.
 */
using Elderix.Utilities.Serialization;
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model
{
    public class AbsenceUpdateRequest : IAbsenceRequest
    {
        public string DatabaseToWorkWith { get; set; }

        /// <summary>
        /// Newtonsoft.Json cannot create an interface-typed property on its own, so this property
        /// goes through the converter given the concrete AbsenceInformation class.
        /// </summary>
        [JsonConverter(typeof(ConcreteTypeConverter<AbsenceInformation>))]
        public IAbsenceInformation TransportObject { get; set; }

        public TransferDataType TransferType { get; set; }

        public AbsenceUpdateRequest(string database, AbsenceInformation transportObject) : this()
        {
            TransportObject = transportObject;
            DatabaseToWorkWith = database;
        }

        public AbsenceUpdateRequest()
        {
            TransferType = TransferDataType.TransferAbsenceInformation;
        }
    }
}
