/*
 * Lists the databases for an industries request; the constructor keeps the list reference as
 * given.
 */
using System.Collections.Generic;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class B1IndustriesRequest {
        public List<string> DataBases { get; set; }

        public B1IndustriesRequest(List<string> dataBases)
        {
            DataBases = dataBases;
        }
        
        public B1IndustriesRequest() {}
    }
}
