/*
 * Lists the databases for an activity types request; the constructor keeps the list reference as
 * given.
 */
using System.Collections.Generic;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class ActivityTypesRequest {
        public List<string> DataBases { get; set; }

        public ActivityTypesRequest(List<string> dataBases)
        {
            DataBases = dataBases;
        }

        public ActivityTypesRequest() {}
    }
}
