/*
 * Wraps a list of ServiceCallSolution items in ServiceCallSolutions; the empty constructor leaves
 * it null, and the other keeps the caller's list reference uncopied.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using System.Collections.Generic;

    using B1Outlook.Shared.Model.Shared;

    public class ServiceCallSolutionsResponse
    {
        public List<ServiceCallSolution> ServiceCallSolutions { get; set; }

        public ServiceCallSolutionsResponse(List<ServiceCallSolution> serviceCallSolutions)
        {
            this.ServiceCallSolutions = serviceCallSolutions;
        }

        public ServiceCallSolutionsResponse()
        {
        }
    }
}
