/*
 * Lists the databases for a service call types request; the list reference is stored unchanged.
 */
using System.Collections.Generic;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class ServiceCallCallTypesRequest {
        public List<string> DataBases { get; set; }

        public ServiceCallCallTypesRequest(List<string> dataBases)
        {
            DataBases = dataBases;
        }

        public ServiceCallCallTypesRequest() {}
    }
}
