/*
 * Wraps a list of B1Employee in Employees; the empty constructor leaves it null.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using System.Collections.Generic;

    public class B1EmployeesResponse
    {
        public List<B1Employee> Employees { get; set; }

        public B1EmployeesResponse(List<B1Employee> employees)
        {
            this.Employees = employees;
        }

        public B1EmployeesResponse()
        {
        }
    }
}
