/*
 * Lists the databases for a service call statuses request; the constructor stores the given list
 * reference unchanged.
 */
using System.Collections.Generic;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class ServiceCallStatusesRequest {
        public List<string> DataBases { get; set; }

        public ServiceCallStatusesRequest(List<string> dataBases)
        {
            DataBases = dataBases;
        }

        public ServiceCallStatusesRequest() {}
    }
}
