/*
 * Holds the database names for a sales-employee lookup; the constructor keeps the caller's list
 * reference, unchecked.
 */
using System.Collections.Generic;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class B1SalesEmployeesRequest {
        public List<string> DataBases { get; set; }

        public B1SalesEmployeesRequest(List<string> dataBases)
        {
            DataBases = dataBases;
        }

        public B1SalesEmployeesRequest() {}
    }
}
