/*
 * Lists the databases for an activity subjects request; the constructor keeps the list reference
 * as given.
 */
using System.Collections.Generic;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class ActivitySubjectsRequest {
        public List<string> DataBases { get; set; }

        public ActivitySubjectsRequest(List<string> dataBases)
        {
            DataBases = dataBases;
        }

        public ActivitySubjectsRequest() {}
    }
}
