/*
 * Wraps a list of ServiceCallProblemType items in ServiceCallProblemTypes; the empty constructor
 * leaves it null, and the other keeps the caller's list reference uncopied.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using System.Collections.Generic;

    using B1Outlook.Shared.Model.Shared;

    public class ServiceCallProblemTypesResponse 
    {
        public List<ServiceCallProblemType> ServiceCallProblemTypes { get; set; }

        public ServiceCallProblemTypesResponse(List<ServiceCallProblemType> serviceCallProblemTypes)
        {
            this.ServiceCallProblemTypes = serviceCallProblemTypes;
        }

        public ServiceCallProblemTypesResponse()
        {
        }
    }
}
