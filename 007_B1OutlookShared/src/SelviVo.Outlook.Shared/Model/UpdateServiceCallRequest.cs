/*
 * Sends an updated service call to one database. It is tagged ServiceCallUpdate by the
 * parameterless constructor, which the two-argument constructor chains to.
 */
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model
{
    public class UpdateServiceCallRequest : IUpdateServiceCallRequest
    {
        public string DatabaseToWorkWith { get; set; }
        /// <summary>
        /// The interface-typed property gets a converter bound to ServiceCallTransportObject, so
        /// Json.NET knows which class to build.
        /// </summary>
        [JsonConverter(typeof(Elderix.Utilities.Serialization.ConcreteTypeConverter<ServiceCallTransportObject>))]
        public IServiceCallTransportObject ServiceCallTransportObject { get; set; }
        public TransferDataType TransferType { get; set; }

        public UpdateServiceCallRequest(string database, IServiceCallTransportObject serviceCallTransportObject) : this()
        {
            DatabaseToWorkWith = database;
            ServiceCallTransportObject = serviceCallTransportObject;
        }

        public UpdateServiceCallRequest()
        {
            TransferType = TransferDataType.ServiceCallUpdate;
        }
    }
}
