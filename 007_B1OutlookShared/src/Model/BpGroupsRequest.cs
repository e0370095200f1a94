/*
 * Holds the database names for this request. Unlike most requests here, it has no transfer type.
 */
using System.Collections.Generic;

namespace Common.Model {
    public class BpGroupsRequest {
        public List<string> DataBases { get; set; }

        public BpGroupsRequest(List<string> dataBases) : this() {
            DataBases = dataBases;
        }

        public BpGroupsRequest() { }
    }
}
