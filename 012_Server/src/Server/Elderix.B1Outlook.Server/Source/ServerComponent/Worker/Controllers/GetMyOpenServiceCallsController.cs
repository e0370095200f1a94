/*
 * Returns the open OSCL rows for the requesting user, meaning rows whose status is not -1 and
 * where the user is the assignee or a member of the row's queue. Each row becomes a MyOpenObject.
 * Get builds the SQL text with SqlHelper's builder, binds the user identifiers from the request,
 * runs the query through the data layer instance and maps every returned row the same way.
 */
using System.Collections.Generic;
using ServerComponent.Worker.Model;
using Elderix.Utilities;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using SBO.DataAccess;

namespace ServerComponent.Worker.Control
{
    public class GetMyOpenServiceCallsController : IDataGetController<IMyOpenObjectsRequest, List<MyOpenObject>>
    {
        private readonly IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;

        public GetMyOpenServiceCallsController(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
        }

        public List<MyOpenObject> Get(HeaderPacket header, IMyOpenObjectsRequest request)
        {
            var myOpenObjects = new List<MyOpenObject>();

            // Doubling each closing bracket keeps the name inside the [ ] quoting used in the FROM
            // and JOIN clauses, so a name like a]b becomes [a]]b]. A null DatabaseToWorkWith stays
            // null here.
            var database = request.DatabaseToWorkWith?.Replace("]", "]]");
            var userIdentification = request.UserIdentificationObject;

            var sqlBuilder = _sqlHelper.InitializeSqlBuilder();

            sqlBuilder.AppendFormat("SELECT T0.customer AS CardCode,");
            sqlBuilder.AppendFormat("T0.custmrName AS CardName,");
            sqlBuilder.AppendFormat("T0.objType AS ObjType,");
            sqlBuilder.AppendFormat("T0.callID AS PrimaryKey,");
            sqlBuilder.AppendFormat("T0.DocNum AS Number,");
            sqlBuilder.AppendFormat("T0.createDate AS Date, ");
            // DueDate, Amount and Currency are selected as literal nulls so that the loop below
            // finds columns with those names in every row.
            sqlBuilder.AppendFormat("null AS DueDate, ");
            sqlBuilder.AppendFormat("null AS Amount,");
            sqlBuilder.AppendFormat("null AS Currency, ");
            sqlBuilder.AppendFormat("T0.subject AS Description, ");
            // When isQueue is 'Y', the responsible name comes from T3, the OUSR row matching the
            // queue's manager column. Otherwise it is the name from T1, the OUSR row of the
            // assignee.
            sqlBuilder.AppendFormat("CASE WHEN T0.isQueue = 'Y' THEN T3.U_NAME ELSE T1.U_NAME END AS Responsible,");
            sqlBuilder.AppendFormat("T0.priority AS Status,");
            // Missing assignee, updater, response-assignee and responder values come back as -1
            // instead of null.
            sqlBuilder.AppendFormat("ISNULL(T0.assignee,-1) AS HandledBy,");
            sqlBuilder.AppendFormat("T0.userSign AS CreatedBy,");
            sqlBuilder.AppendFormat("ISNULL(T0.userSign2,-1) AS UpdatedBy,");
            sqlBuilder.AppendFormat("ISNULL(T0.respAssign,-1) AS AssignedForResponse,");
            sqlBuilder.AppendFormat("ISNULL(T0.responder,-1) AS IsResponder");

            sqlBuilder.AppendFormat("FROM [{0}].dbo.OSCL T0 ", database);

            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OUSR T1 ON T0.assignee = T1.INTERNAL_K ", database);
            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OQUE T2 ON T0.Queue = T2.queueID ", database);
            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OUSR T3 ON T2.manager = T3.INTERNAL_K ", database);
            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OQUE T4 ON T0.Queue = T4.queueID ", database);
            // The member filter sits in the join condition, so T5.member is non-null only when the
            // user belongs to the call's queue, and the WHERE clause then tests that.
            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.QUE1 T5 ON T4.queueID = T5.queueID AND T5.member = @UserId ", database);

            // A call is returned when it is assigned to the user directly or when the user is a
            // member of its queue. Rows with status -1 are left out.
            sqlBuilder.AppendFormat("WHERE T0.status <> -1 AND (T0.assignee = @UserId OR T5.member = @UserId)");

            var query = new DataLayerCommand(sqlBuilder.ToString());

            var salesPersonId = userIdentification.SalesPersonId;
            query.AddParameter("@SalesPersonId", salesPersonId);

            var ownerId = userIdentification.EmployeeId;
            query.AddParameter("@OwnerId", ownerId);

            var userId = userIdentification.UserId;
            query.AddParameter("@UserId", userId);

            // The record set is disposed once every row is mapped. The list follows query order
            // and is empty if nothing matches.
            using (var records = _dataLayerInstance.GetRecords(query))
            {
                foreach (var record in records.Rows)
                {
                    // The integer is cast straight to ObjectType, and a value with no matching
                    // enum member still converts without an exception.
                    var type = (ObjectType)record.GetValueAsInteger("ObjType");
                    var primaryKey = record.GetValueAsInteger("PrimaryKey");
                    var number = record.GetValueAsInteger("Number");
                    var date = record.GetValueAsDateTime("Date");
                    var dueDate = record.GetValueAsDateTime("DueDate");
                    var amount = record.GetValueAsDouble("Amount");
                    var currencyIsoCode = record.GetValueAsString("Currency");
                    var description = record.GetValueAsString("Description");
                    var responsible = record.GetValueAsString("Responsible");
                    // Status carries the call's priority column, read as a string.
                    var status = record.GetValueAsString("Status");
                    var cardCode = record.GetValueAsString("CardCode");
                    var cardName = record.GetValueAsString("CardName");

                    // The three trailing booleans are the same for every row this controller
                    // returns.
                    var myOpenObject = new MyOpenObject(
                        type,
                        primaryKey,
                        number,
                        date,
                        dueDate,
                        amount,
                        currencyIsoCode,
                        description,
                        responsible,
                        status,
                        cardCode,
                        cardName,
                        false,
                        false,
                        true);

                    myOpenObjects.Add(myOpenObject);
                }
            }

            return myOpenObjects;
        }

    }
}
