/*
 * Loads employee records from the OHEM table of each database named in the request and keeps only
 * rows whose termDate is null. For each employee it reads the role IDs from HEM6 in the same
 * database. Everything goes through the shared data layer: one query per database, plus one role
 * query per employee row. Results from all databases are merged into a single response list.
 */
using System.Collections.Generic;
using Elderix.Utilities;
using Common.Model;
using ServerComponent.Worker.Model;
using SBO.DataAccess;
using Connector.Web.Shared.Model;

namespace ServerComponent.Worker.Control
{
    public class EmployeeController : IDataGetController<B1EmployeesRequest, B1EmployeesResponse>
    {
        private readonly DataLayerInstance _dataLayerInstance;

        /// <summary>
        /// Built on the same data layer as the reader calls; each query text starts from a fresh
        /// builder it supplies.
        /// </summary>
        private readonly SqlHelper _sqlHelper;

        public EmployeeController(DataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
        }

        public B1EmployeesResponse Get(HeaderPacket header, B1EmployeesRequest request)
        {
            // Collects employees across all databases. An empty database list gives an empty
            // response rather than an error.
            var employeesToReturn = new List<B1Employee>();
            foreach(var db in request.DatabasesToGetDataFrom)
            {
                var sqlBuilder = _sqlHelper.InitializeSqlBuilder();
                sqlBuilder.AppendFormat(@"SELECT T0.empID,");
                sqlBuilder.AppendFormat(@"T0.lastName, ");
                sqlBuilder.AppendFormat(@"T0.firstName,  ");
                sqlBuilder.AppendFormat(@"T0.userId,");
                sqlBuilder.AppendFormat(@"T0.salesPrson");
                // SQL parameters cannot stand in for identifiers, so the database name is written
                // into the text. It is escaped and placed inside brackets.
                sqlBuilder.AppendFormat(@"FROM [{0}].dbo.OHEM T0 ", EscapeIdentifier(db));
                sqlBuilder.AppendFormat(@"WHERE T0.termDate IS NULL");

                var dlc = new DataLayerCommand(sqlBuilder.ToString());
                using (var reader = _dataLayerInstance.GetRecords(dlc))
                {
                    foreach (var row in reader.Rows)
                    {
                        var employeeID = row.GetValueAsInteger("empID");
                        var lastName = row.GetValueAsString("lastName");
                        var firstName = row.GetValueAsString("firstName");
                        var userID = row.GetValueAsInteger("userId");
                        var salesPrson = row.GetValueAsInteger("salesPrson");
                        // The role lookup runs once per employee row while the outer reader is
                        // still open. The employee ID is bound as a parameter rather than
                        // formatted into the text.
                        var roles = new List<int>();
                        var infoSqlBuilder = _sqlHelper.InitializeSqlBuilder();
                        infoSqlBuilder.AppendFormat(@"SELECT T0.roleID");
                        infoSqlBuilder.AppendFormat(@"FROM [{0}].dbo.HEM6 T0", EscapeIdentifier(db));
                        infoSqlBuilder.AppendFormat(@"WHERE T0.empID = @EmployeeId");

                        var infoDataLayerCommand = new DataLayerCommand(infoSqlBuilder.ToString());
                        infoDataLayerCommand.AddParameter("@EmployeeId", employeeID);
                        using (var reader2 = _dataLayerInstance.GetRecords(infoDataLayerCommand))
                        {
                            foreach (var row2 in reader2.Rows)
                            {
                                var roleId = row2.GetValueAsInteger("roleID");
                                roles.Add(roleId);
                            }
                        }


                        // Each employee keeps the database it was read from, because records from
                        // several databases end up in one list.
                        var employee = new B1Employee(employeeID, lastName, firstName, userID, db, salesPrson,
                            roles);
                        employeesToReturn.Add(employee);
                    }
                }
            }

            return new B1EmployeesResponse(employeesToReturn); ;
        }

        /// <summary>
        /// Doubles each closing bracket so the name cannot end the [..] quoting early, e.g. a]b
        /// becomes a]]b. A null name is returned as null.
        /// </summary>
        private static string EscapeIdentifier(string name)
        {
            return name == null ? null : name.Replace("]", "]]");
        }
    }
}
