/*
 * Wraps a list of ServiceCallStatus items in ServiceCallStatuses; the empty constructor leaves it
 * null, and the other keeps the caller's list reference uncopied.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using System.Collections.Generic;

    using B1Outlook.Shared.Model.Shared;

    public class ServiceCallStatusesResponse
    {
        public List<ServiceCallStatus> ServiceCallStatuses { get; set; }

        public ServiceCallStatusesResponse(List<ServiceCallStatus> serviceCallStatuses)
        {
            this.ServiceCallStatuses = serviceCallStatuses;
        }

        public ServiceCallStatusesResponse()
        {
        }
    }
}
