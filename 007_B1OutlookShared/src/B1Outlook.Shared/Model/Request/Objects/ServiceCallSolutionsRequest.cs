/*
 * Lists the databases for a service call solutions request; the list is kept by reference, as
 * passed.
 */
using System.Collections.Generic;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class ServiceCallSolutionsRequest {
        public List<string> DataBases { get; set; }

        public ServiceCallSolutionsRequest(List<string> dataBases)
        {
            DataBases = dataBases;
        }

        public ServiceCallSolutionsRequest() {}
    }
}
