/*
 * Wraps a list of ServiceCallStatus items; the constructor stores the caller's list reference, not
 * a copy, and the parameterless one leaves it null.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class ServiceCallStatusesResponse
    {
        public List<ServiceCallStatus> ServiceCallStatuses { get; set; }

        public ServiceCallStatusesResponse(List<ServiceCallStatus> serviceCallStatuses)
        {
            ServiceCallStatuses = serviceCallStatuses;
        }

        public ServiceCallStatusesResponse()
        {
        }
    }
}
