/*
 * Lists the databases for a states request; the list reference is stored as passed.
 */
using System.Collections.Generic;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class StatesRequest {
        public List<string> DataBases { get; set; }

        public StatesRequest(List<string> dataBases)
        {
            DataBases = dataBases;
        }

        public StatesRequest() {
        }
    }
}
