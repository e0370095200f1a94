/*
 * Lists the requester's open activities: OCLG rows that are not closed, are active, and are
 * assigned either to the requester's employee id or to the requester's user id. Get builds one
 * query that joins the assigned user, the employee, the contact type, the subject and the business
 * partner. It binds ids taken from request.UserIdentificationObject and turns each row into a
 * MyOpenObject. Besides the activity data, each MyOpenObject carries three flags: whether the
 * row's sales person, assigned employee, or creating or assigned user matches the requester. The
 * result is sorted by activity key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elderix.Utilities;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using SBO.DataAccess;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control
{
    public class GetMyOpenActivities : IDataGetController<IMyOpenObjectsRequest, List<MyOpenObject>>
    {
        private readonly IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;

        public GetMyOpenActivities(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
        }

        public List<MyOpenObject> Get(HeaderPacket header, IMyOpenObjectsRequest request)
        {
            var output = new List<MyOpenObject>();
            // As in the other controllers, a null database name becomes empty and ] is doubled so
            // the name fits inside the [ ] identifier.
            var database = (request.DatabaseToWorkWith ?? string.Empty).Replace("]", "]]");
            var usId = request.UserIdentificationObject;
            var sqlBuilder = _sqlHelper.InitializeSqlBuilder();
            sqlBuilder.AppendFormat("SELECT T0.CardCode AS CardCode,");
            sqlBuilder.AppendFormat("T5.CardName AS CardName,");
            // Every row gets this same constant object type, which the read loop casts to
            // ObjectType. Amount and Currency are always NULL for these rows.
            sqlBuilder.AppendFormat("33 AS ObjType, ");
            sqlBuilder.AppendFormat("T0.ClgCode AS PrimaryKey,");
            sqlBuilder.AppendFormat("T0.ClgCode AS Number, ");
            sqlBuilder.AppendFormat("T0.Recontact AS Date, ");
            sqlBuilder.AppendFormat("T0.endDate AS DueDate, ");
            sqlBuilder.AppendFormat("NULL AS Amount, ");
            sqlBuilder.AppendFormat("NULL AS Currency, ");
            sqlBuilder.AppendFormat("T0.Details AS Description,");

            // Responsible is the assigned employee's first name, a space and last name when no
            // user is assigned; otherwise it is the assigned user's U_NAME.
            sqlBuilder.AppendFormat("CASE WHEN T0.AttendUser IS NULL");
            sqlBuilder.AppendFormat("THEN T2.firstName+' '+T2.lastName");
            sqlBuilder.AppendFormat("ELSE T1.U_NAME END AS Responsible,");
            sqlBuilder.AppendFormat("ISNULL(T0.Action,''),");
            sqlBuilder.AppendFormat("ISNULL(T3.Name,''),");

            sqlBuilder.AppendFormat("ISNULL(T4.Name,'') AS Status,");
            
            // NULL ids become -1, so the integer reads in the loop always get a number; a -1
            // matches only if the requester's own id is -1.
            sqlBuilder.AppendFormat("ISNULL(T0.SlpCode,-1) AS SalesPersonID, ");
            sqlBuilder.AppendFormat("ISNULL(T0.AttendEmpl,-1) AS AssignedToEmployeeId,");
            sqlBuilder.AppendFormat("ISNULL(T0.AttendUser,-1) AS AssignedToUserId, ");
            sqlBuilder.AppendFormat("T0.UserSign AS UserId");

            sqlBuilder.AppendFormat("FROM [{0}].dbo.OCLG T0 ", database);
            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OUSR T1 ON T0.AttendUser = T1.INTERNAL_K ", database);
            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OHEM T2 ON T0.AttendEmpl = T2.empID ", database);
            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OCLT T3 ON T0.CntctType = T3.Code ", database);
            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OCLS T4 ON T0.CntctSbjct = T4.Code", database);

            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OCRD T5 ON T0.CardCode = T5.CardCode  ", database);

            // An activity qualifies only when Closed is not Y and inactive is N, and then only if
            // it is assigned to the requester's employee id or user id. The parentheses keep the
            // OR from bypassing the two status checks.
            sqlBuilder.AppendFormat("WHERE T0.Closed <> 'Y'");
            sqlBuilder.AppendFormat("AND T0.inactive = 'N'");
            sqlBuilder.AppendFormat("AND (");
            sqlBuilder.AppendFormat("T0.AttendEmpl = @OwnerId");
            sqlBuilder.AppendFormat("OR T0.AttendUser = @UserId)");

            var command = new DataLayerCommand(sqlBuilder.ToString());
            // The three requester ids are kept in locals because each row's flags are computed by
            // comparing the row against them.
            var salesPersonId = usId.SalesPersonId;
            command.AddParameter("@SalesPersonId", salesPersonId);
            var ownerId = usId.EmployeeId;
            command.AddParameter("@OwnerId", ownerId);
            var userId = usId.UserId;
            command.AddParameter("@UserId", userId);

            using (var result = _dataLayerInstance.GetRecords(command))
            {
                foreach (var record in result.Rows)
                {
                    var objectType = (ObjectType)record.GetValueAsInteger("ObjType");
                    var primaryKey = record.GetValueAsInteger("PrimaryKey");
                    var number = record.GetValueAsInteger("Number");
                    var date = record.GetValueAsDateTime("Date");
                    var dueDate = record.GetValueAsDateTime("DueDate");
                    var amount = record.GetValueAsDouble("Amount");
                    var currency = record.GetValueAsString("Currency");
                    var description = record.GetValueAsString("Description");
                    var responsible = record.GetValueAsString("Responsible");
                    var status = record.GetValueAsString("Status");
                    var customerCode = record.GetValueAsString("CardCode");
                    var customerName = record.GetValueAsString("CardName");
                    
                    // salesPersonIdResult is true when the activity's SlpCode equals the
                    // requester's sales person id; an activity without SlpCode reads as -1.
                    var salesPersonIdResult = false;
                    if (record.GetValueAsInteger("SalesPersonID") == salesPersonId)
                    {
                        salesPersonIdResult = true;
                    }
                    // employeeIdResult is true when the assigned employee is the requester's
                    // employee id.
                    var employeeIdResult = false;
                    if (record.GetValueAsInteger("AssignedToEmployeeId") == ownerId)
                    {
                        employeeIdResult = true;
                    }
                    // userIdResult is true when the requester either created the activity
                    // (UserSign) or is its assigned user. For example, userId 7 with UserSign 7
                    // and AttendUser NULL (read as -1) gives true.
                    var userIdResult = false;
                    var queryUserId = record.GetValueAsInteger("UserId");
                    var queryAssignedToUserId = record.GetValueAsInteger("AssignedToUserId");
                    if (userId == queryUserId || userId == queryAssignedToUserId)
                    {
                        userIdResult = true;
                    }

                    output.Add(new MyOpenObject(
                        objectType,
                        primaryKey,
                        number,
                        date,
                        dueDate,
                        amount,
                        currency,
                        description,
                        responsible,
                        status,
                        customerCode,
                        customerName,
                        salesPersonIdResult, employeeIdResult, userIdResult));
                }
            }

            // Sorting by the activity key gives an order that does not depend on the order in
            // which the database returns rows.
            return output.OrderBy(x => x.PrimaryKey).ToList();
        }
    }
}
