/*
 * Lists the databases for a service call problem types request; the constructor keeps the list
 * reference as passed.
 */
using System.Collections.Generic;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class ServiceCallProblemTypesRequest {
        public List<string> DataBases { get; set; }

        public ServiceCallProblemTypesRequest(List<string> dataBases)
        {
            DataBases = dataBases;
        }
        
        public ServiceCallProblemTypesRequest() {}
    }
}
