/*
 * Wraps a list of ServiceCallProblemType items; the constructor stores the caller's list
 * reference, not a copy, and the parameterless one leaves ServiceCallProblemTypes null until it is
 * set.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class ServiceCallProblemTypesResponse
    {
        public List<ServiceCallProblemType> ServiceCallProblemTypes { get; set; }

        public ServiceCallProblemTypesResponse(List<ServiceCallProblemType> serviceCallProblemTypes)
        {
            ServiceCallProblemTypes = serviceCallProblemTypes;
        }

        public ServiceCallProblemTypesResponse()
        {
        }
    }
}
