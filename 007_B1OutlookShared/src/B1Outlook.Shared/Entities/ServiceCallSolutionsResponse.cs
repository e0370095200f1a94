/*
 * Wraps a list of service call solutions. The parameterless constructor leaves the list null until
 * it is assigned.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class ServiceCallSolutionsResponse
    {
        public ServiceCallSolutionsResponse(List<ServiceCallSolution> serviceCallSolutions)
        {
            this.ServiceCallSolutions = serviceCallSolutions;
        }

        public ServiceCallSolutionsResponse()
        {
        }

        public List<ServiceCallSolution> ServiceCallSolutions { get; set; }
    }
}
