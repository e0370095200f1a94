/*
 * Bundles several tracking requests into one list, which the constructor stores by reference as
 * given.
 */
using System.Collections.Generic;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class LateTrackingRequest {
        public List<TrackingRequest> TrackingRequests { get; set; }

        public LateTrackingRequest(List<TrackingRequest> trackingRequests)
        {
            TrackingRequests = trackingRequests;
        }

        public LateTrackingRequest() {}
    }
}
