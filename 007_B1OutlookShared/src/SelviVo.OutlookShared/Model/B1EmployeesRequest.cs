/*
 * Asks for the employee lists of several databases and stores the list as passed. The list
 * constructor chains to the parameterless one, so TransferType is B1Employees after either
 * constructor.
 */
using System.Collections.Generic;
using Common.Interfaces.Model;

namespace Common.Model
{
    public class B1EmployeesRequest : IDatabaseRequest
    {
        public List<string> DatabasesToGetDataFrom { get; set; }
        public TransferDataType TransferType { get; set; }

        public B1EmployeesRequest(List<string> databasesToGetDataFrom) : this()
        {
            DatabasesToGetDataFrom = databasesToGetDataFrom;
        }

        public B1EmployeesRequest()
        {
            TransferType = TransferDataType.B1Employees;
        }
    }

}
