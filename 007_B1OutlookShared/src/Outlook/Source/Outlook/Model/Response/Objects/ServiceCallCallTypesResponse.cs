/*
 * Wraps a list of ServiceCallCallType items in ServiceCallCallTypes; the empty constructor leaves
 * it null, and the other keeps the caller's list reference uncopied.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using System.Collections.Generic;

    using B1Outlook.Shared.Model.Shared;
    public class ServiceCallCallTypesResponse
    {
        public List<ServiceCallCallType> ServiceCallCallTypes { get; set; }

        public ServiceCallCallTypesResponse(List<ServiceCallCallType> serviceCallCallTypes)
        {
            this.ServiceCallCallTypes = serviceCallCallTypes;
        }

        public ServiceCallCallTypesResponse()
        {
        }
    }
}
