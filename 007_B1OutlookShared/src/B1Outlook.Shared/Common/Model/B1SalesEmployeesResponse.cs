/*
 * Wraps a list of B1SalesEmployee items as SalesEmployees; the constructor stores the caller's
 * list reference, not a copy, and the parameterless one leaves it null.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class B1SalesEmployeesResponse
    {
        public List<B1SalesEmployee> SalesEmployees { get; set; }

        public B1SalesEmployeesResponse(List<B1SalesEmployee> salesEmployees)
        {
            SalesEmployees = salesEmployees;
        }

        public B1SalesEmployeesResponse()
        {
        }
    }
}
