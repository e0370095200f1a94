/*
 * Resolves a user code in a company database to the user's id and the linked employee and
 * sales-person ids. It returns null when any argument is blank or no row matches.
 */
#region

using B1Connector.Shared.Control;
using B1Outlook.Shared.Model.Client;
using B1Outlook.Shared.Model.Response.Objects;
using B1Outlook.Shared.Model.Shared;
using Elderix.Utilities;
using SBO.DataAccess;

#endregion

namespace B1Outlook.Server.Control
{
    public static class UserIdentificationController
    {
        internal static Model.UserIdentificationObject GetUserIdentificationObject(string apiKey, string database, string userCode)
        {
            if (string.IsNullOrWhiteSpace(apiKey) || string.IsNullOrWhiteSpace(database) || string.IsNullOrWhiteSpace(userCode))
            {
                return null;
            }

            var obj = new Model.UserIdentificationObject();

            var databaseType = DatabaseFactoryController.GetFactoryType(apiKey);
            var sql = new SqlBuilder();

            if (databaseType == B1Connector.Interface.Model.FactoryType.MsSql)
            {
                sql.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            }

            // The inner JOIN to OHEM means a user without an employee record gets no row, and so
            // null. ISNULL turns a missing empID or salesPrson into 0.
            sql.AppendFormat("SELECT T0.USERID AS UserId, ISNULL(T1.empID, 0) AS EmployeeId, ISnull(T1.salesPrson,0) AS SalesPersonId");
            // Any "]" in the database name is doubled so the name stays inside the brackets. The
            // user code is passed as the @UserCode parameter.
            sql.AppendFormat("FROM [{0}].dbo.OUSR T0", database.Replace("]", "]]"));
            sql.AppendFormat("JOIN [{0}].dbo.OHEM T1 ON T1.userId = T0.USERID", database.Replace("]", "]]"));
            sql.AppendFormat("WHERE T0.USER_CODE = @UserCode");

            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);

            var command = new DataLayerCommand(sql.ToString());
            command.AddParameter("@UserCode", userCode);

            using (var reader = dataLayer.GetRecord(command))
            {
                if (!reader.HasRow)
                {
                    return null;
                }

                // The SELECT aliases equal the model's property names, so nameof keeps these reads
                // matched to the aliases. Renaming a property means changing its alias as well.
                var userId = reader.GetValueAsInteger(nameof(Model.UserIdentificationObject.UserId));
                var employeeId = reader.GetValueAsInteger(nameof(Model.UserIdentificationObject.EmployeeId));
                var salesPersonId = reader.GetValueAsInteger(nameof(Model.UserIdentificationObject.SalesPersonId));

                obj.UserId = userId;
                obj.EmployeeId = employeeId;
                obj.SalesPersonId = salesPersonId;
            }

            return obj;
        }
    }
}
