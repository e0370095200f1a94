/*
 * Lists the databases whose numbering series are wanted; the constructor stores the list reference
 * it receives, null included.
 */
using System.Collections.Generic;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class NumberingSeriesRequest {
        public List<string> DataBases { get; set; }

        public NumberingSeriesRequest(List<string> databases)
        {
            DataBases = databases;
        }

        public NumberingSeriesRequest() {}
    }
}
