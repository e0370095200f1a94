/*
 * Lists the databases for an interest ranges request; the list reference is stored unchanged.
 */
using System.Collections.Generic;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class B1InterestRangesRequest {
        public List<string> DataBases { get; set; }

        public B1InterestRangesRequest(List<string> dataBases)
        {
            DataBases = dataBases;
        }
        
        public B1InterestRangesRequest() {}
    }
}
