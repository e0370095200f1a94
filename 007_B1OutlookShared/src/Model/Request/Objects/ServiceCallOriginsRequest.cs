/*
 * Lists the databases for a service call origins request; the constructor keeps the list reference
 * as passed.
 */
using System.Collections.Generic;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class ServiceCallOriginsRequest {
        public List<string> DataBases { get; set; }

        public ServiceCallOriginsRequest(List<string> dataBases)
        {
            DataBases = dataBases;
        }
        
        public ServiceCallOriginsRequest() {}
    }
}
