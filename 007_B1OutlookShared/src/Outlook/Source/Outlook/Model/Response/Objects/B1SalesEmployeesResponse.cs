/*
 * Wraps a list of B1SalesEmployee items in SalesEmployees; the empty constructor leaves it null,
 * and the other keeps the caller's list reference uncopied.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using System.Collections.Generic;

    using B1Outlook.Shared.Model.Shared;

    public class B1SalesEmployeesResponse
    {
        public List<B1SalesEmployee> SalesEmployees { get; set; }

        public B1SalesEmployeesResponse(List<B1SalesEmployee> salesEmployees)
        {
            this.SalesEmployees = salesEmployees;
        }

        public B1SalesEmployeesResponse()
        {
        }
    }
}
