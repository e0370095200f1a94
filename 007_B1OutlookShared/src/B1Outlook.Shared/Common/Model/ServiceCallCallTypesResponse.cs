/*
 * Wraps a list of ServiceCallCallType items; the constructor stores the caller's list reference,
 * not a copy, and the parameterless one leaves ServiceCallCallTypes null until it is set.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class ServiceCallCallTypesResponse
    {
        public List<ServiceCallCallType> ServiceCallCallTypes { get; set; }

        public ServiceCallCallTypesResponse(List<ServiceCallCallType> serviceCallCallTypes)
        {
            ServiceCallCallTypes = serviceCallCallTypes;
        }

        public ServiceCallCallTypesResponse()
        {
        }
    }
}
