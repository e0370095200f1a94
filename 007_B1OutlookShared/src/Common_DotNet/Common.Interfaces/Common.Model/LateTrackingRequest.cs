/*
 * Bundles several tracking requests into one LateTracking transfer. The attribute names
 * TrackingRequest as the concrete type for the interface-typed list. The list constructor chains
 * to the parameterless one that sets TransferType.
 */
using System.Collections.Generic;
using Elderix.Utilities.Serialization;
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model
{
    public class LateTrackingRequest : IRequest
    {
        [JsonConverter(typeof(ConcreteTypeConverter<ITrackingRequest, TrackingRequest>))]
        public List<ITrackingRequest> TrackingRequests { get; set; }

        public TransferDataType TransferType { get; set; }

        public LateTrackingRequest(List<ITrackingRequest> trackingRequests) : this()
        {
            TrackingRequests = trackingRequests;
        }

        public LateTrackingRequest()
        {
            TransferType = TransferDataType.LateTracking;
        }
    }
}
