/*
 * Asks for employees across a list of databases, narrowed by an int role id that is zero when
 * built without arguments.
 */
using System.Collections.Generic;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class B1EmployeesRequest {
        public List<string> DataBases { get; set; }
        public int RoleId { get; set; }

        public B1EmployeesRequest(List<string> dataBases, int roleId) {
            DataBases = dataBases;
            RoleId = roleId;
        }

        public B1EmployeesRequest() {}
    }
}
