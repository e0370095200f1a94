/*
 * Lists the databases for a sales stage request; the list reference is stored unchanged.
 */
using System.Collections.Generic;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class B1SalesStageRequest {
        public List<string> DataBases { get; set; }

        public B1SalesStageRequest (List<string> dataBases) {
            DataBases = dataBases;
        }

        public B1SalesStageRequest() {}
    }
}
