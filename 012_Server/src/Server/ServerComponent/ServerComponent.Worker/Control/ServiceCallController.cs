/*
 * Loads, creates and updates service calls in a per-database SQL store through a data layer.
 * Creating and updating go to a DI API worker singleton, using connection details resolved from
 * the header packet and the target database. Reading a single call happens in three steps: a
 * header query that also pulls user-defined field columns, then a linked-activity query, then a
 * solutions lookup, and each step fills the same transport object. The open-calls listing builds
 * its own query against a data layer chosen by API key rather than the injected one. Every query
 * splices the escaped database name into bracketed three-part table names and passes row values as
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Elderix.Utilities;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Model;
using ServerComponent.Worker.Model;
using SBO.DataAccess;
using DataLayerInstance = SBO.DataAccess.DataLayerInstance;

namespace ServerComponent.Worker.Control
{
    /// <summary>
    /// Serves both the legacy add/update controller contract and the get contract for existing
    /// service calls. Add and Update take the broader single-database request type and cast it down
    /// to the concrete request they expect.
    /// </summary>
    public class ServiceCallController : IDataLegacyAddUpdateController<ExistingServiceCallRequest, ExistingServiceCallResponse>, IDataGetController<ExistingServiceCallRequest, ExistingServiceCallResponse>
    {
        /// <summary>
        /// The data layer used by Get and its helper queries. The SQL helper, the UDF controller
        /// and the solutions controller are all built over this same instance, so they query the
        /// same store.
        /// </summary>
        private readonly IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;
        private readonly UdfController _udfController;

        /// <summary>
        /// Builds the helpers once from the given data layer, so every later query in this instance
        /// shares that connection source.
        /// </summary>
        public ServiceCallController(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
            _udfController = new UdfController(dataLayerInstance);
        }

        /// <summary>
        /// Casts the request to a new-service-call request, so a request of another type throws an
        /// invalid cast here. The worker's result is wrapped together with the database name so the
        /// caller knows where the call was created.
        /// </summary>
        public IResponse Add(HeaderPacket headerPacket, ISingleDatabaseRequest newServiceCallRequest)
        {
            var castRequest = (NewServiceCallRequest)newServiceCallRequest;
            var connectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(headerPacket, castRequest.DatabaseToWorkWith);

            var response = new NewServiceCallResponse(DiApiWorkerController.Instance.AddNewServiceCall(connectionInformation, castRequest), castRequest.DatabaseToWorkWith);
            return response;
        }

        /// <summary>
        /// Hands the transport object to the worker, then answers with that object's call id as a
        /// string. The id is read from the request, not from anything the worker returns.
        /// </summary>
        public IResponse Update(HeaderPacket headerPacket, ISingleDatabaseRequest updateServiceCallRequest)
        {
            var castRequest = (UpdateServiceCallRequest) updateServiceCallRequest;

            var connectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(headerPacket, castRequest.DatabaseToWorkWith);
            DiApiWorkerController.Instance.UpdateServiceCall(connectionInformation, castRequest.ServiceCallTransportObject);

            var response = new UpdateServiceCallResponse(castRequest.ServiceCallTransportObject.ServiceCallCallId.ToString(), castRequest.DatabaseToWorkWith);

            return response;
        }

        /// <summary>
        /// Lists the non-deleted service calls that the given user handles, either as assignee or
        /// as a member of the call's queue, as generic open objects. Columns that service calls
        /// lack, such as due date, amount and currency, are selected as null so the rows fit the
        /// same shape as other open-object lists.
        /// </summary>
        internal List<MyOpenObject> GetMyOpenServiceCalls(String apikey, String database, UserIdentificationObject userIdentificationObject)
        {
            var myOpenObjectSet = new List<MyOpenObject>();
            // Closing brackets are doubled so the name stays inside one bracketed identifier, for
            // example a database named a]b becomes [a]]b]. A null database name stays null and
            // yields empty brackets.
            var escapedDatabase = database?.Replace("]", "]]");

            FactoryType factoryType = DatabaseFactoryController.GetFactoryType(apikey);

            var sqlBuilder = new SqlBuilder();
            // For the in-memory factory type, the batch starts by allowing dirty reads, so this
            // listing does not wait on uncommitted writes.
            if (factoryType == FactoryType.InMemory)
                sqlBuilder.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");

            // The QUE1 join returns one row per queue member, and the assignee match can add more
            // rows for the same call. DISTINCT collapses these into one row per call.
            sqlBuilder.AppendFormat("SELECT DISTINCT T0.customer AS CardCode,");
            sqlBuilder.AppendFormat("T0.custmrName AS CardName,");
            sqlBuilder.AppendFormat("T0.objType AS ObjType,");
            sqlBuilder.AppendFormat("T0.callID AS PrimaryKey,");
            sqlBuilder.AppendFormat("T0.DocNum AS Number,");
            sqlBuilder.AppendFormat("T0.createDate AS Date, ");
            sqlBuilder.AppendFormat("null AS DueDate, ");
            sqlBuilder.AppendFormat("null AS Amount,");
            sqlBuilder.AppendFormat("null AS Currency, ");
            sqlBuilder.AppendFormat("T0.subject AS Description, ");
            // For a queued call, the responsible name is the queue manager's user name (T3,
            // reached through OQUE). Otherwise it is the assignee's user name (T1).
            sqlBuilder.AppendFormat("CASE WHEN T0.isQueue = 'Y' THEN T3.U_NAME ELSE T1.U_NAME END AS Responsible,");
            sqlBuilder.AppendFormat("T0.priority AS Status,");
            // A missing user reference becomes -1, so the integer columns are never null.
            sqlBuilder.AppendFormat("ISNULL(T0.assignee,-1) AS HandledBy,");
            sqlBuilder.AppendFormat("T0.userSign AS CreatedBy,");
            sqlBuilder.AppendFormat("ISNULL(T0.userSign2,-1) AS UpdatedBy,");
            sqlBuilder.AppendFormat("ISNULL(T0.respAssign,-1) AS AssignedForResponse,");
            sqlBuilder.AppendFormat("ISNULL(T0.responder,-1) AS IsResponder");
            sqlBuilder.AppendFormat("FROM [{0}].dbo.OSCL T0 ", escapedDatabase);
            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OUSR T1 ON T0.assignee = T1.INTERNAL_K ", escapedDatabase);
            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OQUE T2 ON T0.Queue = T2.queueID ", escapedDatabase);
            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OUSR T3 ON T2.manager = T3.INTERNAL_K ", escapedDatabase);
            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OQUE T4 ON T0.Queue = T4.queueID ", escapedDatabase);
            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.QUE1 T5 ON T4.queueID = T5.queueID ", escapedDatabase);
            // A status of -1 is excluded. A call qualifies when the user is its assignee or
            // appears as a member of its queue.
            sqlBuilder.AppendFormat("WHERE T0.status <> -1 AND (T0.assignee = @UserId OR T5.member = @UserId)");
            
            // The data layer comes from the API key, not from the instance injected in the
            // constructor, so this method can query a store other than the one Get uses.
            var dataLayerInstance = DatabaseFactoryController.GetDataLayer(apikey);
            var dataLayerCommand = new DataLayerCommand(sqlBuilder.ToString());
            // All three ids come from the caller's identity object. The WHERE clause shown only
            // references @UserId.
            var salesPersonId = userIdentificationObject.SalesPersonId;
            dataLayerCommand.AddParameter("@SalesPersonId", salesPersonId);
            var ownerId = userIdentificationObject.EmployeeId;
            dataLayerCommand.AddParameter("@OwnerId", ownerId);
            var userId = userIdentificationObject.UserId;
            dataLayerCommand.AddParameter("@UserId", userId);
            using (var reader = dataLayerInstance.GetRecords(dataLayerCommand))
            {
                foreach (var dataLayerReader in reader.Rows)
                {
                    // The stored object type number is cast straight to the enum, so an unknown
                    // number becomes an unnamed enum value and does not throw.
                    var objType = (ObjectType)dataLayerReader.GetValueAsInteger("ObjType");
                    var primaryKey = dataLayerReader.GetValueAsInteger("PrimaryKey");
                    var number = dataLayerReader.GetValueAsInteger("Number");
                    var date = dataLayerReader.GetValueAsDateTime("Date");
                    var dueDate = dataLayerReader.GetValueAsDateTime("DueDate");
                    var amount = dataLayerReader.GetValueAsDouble("Amount");
                    var currency = dataLayerReader.GetValueAsString("Currency");
                    var description = dataLayerReader.GetValueAsString("Description");
                    var responsible = dataLayerReader.GetValueAsString("Responsible");
                    var status = dataLayerReader.GetValueAsString("Status");
                    var cardCode = dataLayerReader.GetValueAsString("CardCode");
                    var cardName = dataLayerReader.GetValueAsString("CardName");
                    myOpenObjectSet.Add(new MyOpenObject(objType, primaryKey, number, date, dueDate, amount, currency, description, responsible, status, cardCode, cardName, false, false, true));
                }
            }

            return myOpenObjectSet;
                  
        }

        /// <summary>
        /// Reads one service call by its primary key and returns null when no row matches.
        /// Activities and solutions are loaded afterwards. The header query uses an inner join to
        /// the numbering series table, so a call whose series has no NNM1 row also comes back as
        /// null.
        /// </summary>
        public ExistingServiceCallResponse Get(HeaderPacket header, ExistingServiceCallRequest request)
        {
            var udfSets = new Dictionary<String, UdfValue>();
            // The call fills udfSets with one template value per user-defined field on OSCL and
            // returns the matching select-list fragment aliased to T0. The loop further down
            // relies on these two staying in step.
            var udfSqlStatement = _udfController.GetUdfSqlForDbAndTable(new UdfsRequest(request.DatabaseToWorkWith, "OSCL"), udfSets, false, "T0");
            var escapedDatabase = request.DatabaseToWorkWith?.Replace("]", "]]");

            var serviceCallTransportObject = new ServiceCallTransportObject();

            var sqlBuilder = _sqlHelper.InitializeSqlBuilder();
            sqlBuilder.AppendFormat("SELECT T0.callID AS ServiceCallCode,");
            sqlBuilder.AppendFormat("T0.DocNum	AS DocNum,");
            sqlBuilder.AppendFormat("T0.status	AS Status,");
            sqlBuilder.AppendFormat("ISNULL(T0.assignee,0) AS AssignedToUserId,");
            sqlBuilder.AppendFormat("ISNULL(T0.technician,0) AS AssignedToEmployeeId,");
            // The UDF column fragment goes into the middle of the select list, so whatever it
            // returns has to fit between the comma-terminated column before it and the CardCode
            // column after it.
            sqlBuilder.AppendFormat(udfSqlStatement);
            sqlBuilder.AppendFormat("T0.customer AS CardCode,");
            sqlBuilder.AppendFormat("T0.custmrName	AS CardName,");
            sqlBuilder.AppendFormat("T0.contctCode AS ContactCode,");
            sqlBuilder.AppendFormat("T0.subject AS Subject,");
            sqlBuilder.AppendFormat("T0.descrption AS Remarks,");
            sqlBuilder.AppendFormat("T0.priority AS Priority,");
            sqlBuilder.AppendFormat("T0.origin AS OriginId,");
            sqlBuilder.AppendFormat("T0.problemTyp AS ProblemTypeId,");
            sqlBuilder.AppendFormat("T0.isQueue,");
            sqlBuilder.AppendFormat("T0.Queue,");
            sqlBuilder.AppendFormat("T0.callType AS CallTypeId,");
            sqlBuilder.AppendFormat("T0.createDate AS StartDate,");
            sqlBuilder.AppendFormat("T0.Series AS SeriesCode,");
            sqlBuilder.AppendFormat("T1.SeriesName AS SeriesName");

            sqlBuilder.AppendFormat("FROM [{0}].dbo.OSCL T0", escapedDatabase);            
            sqlBuilder.AppendFormat("JOIN [{0}].dbo.NNM1 T1 ON T0.Series = T1.Series ",escapedDatabase);

            sqlBuilder.AppendFormat("WHERE T0.callID = @CallId");

            var command = new DataLayerCommand(sqlBuilder.ToString());
            command.AddParameter("@CallId", request.PrimaryKey);
            
            using (var record = _dataLayerInstance.GetRecord(command))
            {
                // Returning before any other work means a missing call triggers neither the
                // activity query nor the solutions query.
                if (!record.HasRow) return null;

                var callId = record.GetValueAsInteger("ServiceCallCode");
                var docNum = record.GetValueAsInteger("DocNum");
                var status = record.GetValueAsInteger("Status");
                var assignedToUserId = record.GetValueAsInteger("AssignedToUserId");
                var assignedToEmployeeId = record.GetValueAsInteger("AssignedToEmployeeId");
                var cardCode = record.GetValueAsString("CardCode");
                var cardName = record.GetValueAsString("CardName");
                var contactCode = record.GetValueAsInteger("ContactCode");
                var subject = record.GetValueAsString("Subject");
                var remarks = record.GetValueAsString("Remarks");
                var seriesCode = record.GetValueAsInteger("SeriesCode");
                var seriesName = record.GetValueAsString("SeriesName");
                var isQueue = record.GetValueAsBoolean("isQueue");
                var queue = record.GetValueAsString("Queue");

                // Only the series code and name come from the database. The remaining
                // numbering-series fields are fixed defaults for the service-call document type.
                var numberingSeries = new NumberingSeries(seriesCode, seriesName, Common.Model.DocumentType.ServiceCall, false, String.Empty, String.Empty, String.Empty, 0);
                
                var priorityString = record.GetValueAsString("Priority");

                // Starts at Low, so any priority letter other than H, M or L, compared
                // case-insensitively, also ends up as Low.
                var priority = PriorityType.Low;
                switch (priorityString.ToUpperInvariant())
                {
                    case "H":
                        priority = PriorityType.High;
                        break;
                    case "M":
                        priority = PriorityType.Medium;
                        break;
                    case "L":
                        priority = PriorityType.Low;
                        break;
                }
                var originId = record.GetValueAsInteger("OriginId");
                var problemTypeId = record.GetValueAsInteger("ProblemTypeId");
                var callTypeId = record.GetValueAsInteger("CallTypeId");

                var startDate = record.GetValueAsDateTime("StartDate");

                var udfValues = new List<IUdfValue>();

                // Each template is cloned so the shared definitions in udfSets are not changed.
                // The value is then read from the column named U_ plus the alias, using the getter
                // that matches the field type.
                foreach (var udfSetItem in udfSets)
                {
                    var udfValue = udfSetItem.Value.Clone();
                    var udfName = "U_" + udfSetItem.Value.Alias;
                    switch (udfSetItem.Value.Type)
                    {
                        case UdfType.Alphanumerical:
                        case UdfType.LinkedTableValue:
                            udfValue.ValueAsString = record.GetValueAsString(udfName);
                            break;
                        case UdfType.Integer:
                            udfValue.ValueAsInteger = record.GetValueAsInteger(udfName);
                            break;
                        case UdfType.Double:
                            udfValue.ValueAsDouble = record.GetValueAsDouble(udfName);
                            break;
                        case UdfType.DateTime:
                            udfValue.ValueAsDateTime = record.GetValueAsDateTime(udfName);
                            break;
                        default:
                            // A UDF type outside these five cases stops the whole Get with an
                            // exception rather than skipping that field.
                            throw new ArgumentOutOfRangeException();
                    }
                    // Reads a companion column ending in _RELATEDVALUE for every UDF, whatever its
                    // type, as the value to display from a linked table.
                    udfValue.RelatedTableDisplayValue = record.GetValueAsString(udfName + "_RELATEDVALUE");
                    udfValues.Add(udfValue);
                }



                serviceCallTransportObject.Database = request.DatabaseToWorkWith;
                serviceCallTransportObject.ServiceCallCallId = callId;
                serviceCallTransportObject.DocNum = docNum;
                serviceCallTransportObject.StatusId = status;
                serviceCallTransportObject.AssigneeUserId = assignedToUserId;
                serviceCallTransportObject.TechnicianEmployeeId = assignedToEmployeeId;
                serviceCallTransportObject.CardCode = cardCode;
                serviceCallTransportObject.CardName = cardName;
                serviceCallTransportObject.ContactCode = contactCode;
                serviceCallTransportObject.Subject = subject;
                serviceCallTransportObject.Remarks = remarks;
                serviceCallTransportObject.Priority = priority;
                serviceCallTransportObject.OriginId = originId;
                serviceCallTransportObject.ProblemTypeId = problemTypeId;
                serviceCallTransportObject.CallTypeId = callTypeId;
                serviceCallTransportObject.StartDate = startDate;
                serviceCallTransportObject.NumberingSeries = numberingSeries;
                serviceCallTransportObject.IsQueue = isQueue;
                serviceCallTransportObject.Queue = queue;
                // Starts with an empty list of UDF update requests, so a caller can add changes
                // without checking for null.
                serviceCallTransportObject.UdfUpdateRequests = new List<IUdfUpdateRequest>();
                serviceCallTransportObject.UdfValues = udfValues;
            
            }
            
            // Both helpers change the same object and return it. Activities are loaded first, then
            // solutions are added, and the resulting object is wrapped with the database name.
            var newServiceCallTransportObject = GetServiceCallActivities(serviceCallTransportObject);
            var serviceCallWithSolutions = GetServiceCallSolutions(newServiceCallTransportObject);
            var response = new ExistingServiceCallResponse(request.DatabaseToWorkWith, serviceCallWithSolutions);

            return response;
        }

        /// <summary>
        /// Delegates to the solutions controller, which runs over the same data layer and receives
        /// a fresh empty header packet. The call id and database stored on the transport object
        /// select which solutions are returned.
        /// </summary>
        private ServiceCallTransportObject GetServiceCallSolutions(ServiceCallTransportObject serviceCallTransportObject)
        {
            var request = new ServiceCallSolutionsRequest(serviceCallTransportObject.Database, serviceCallTransportObject.ServiceCallCallId);
            var solutionResponse = new ServiceCallSolutionsController(_dataLayerInstance).Get(new HeaderPacket(), request);
            // When the solutions controller returns no response, the solutions list is set to null
            // rather than left as before.
            serviceCallTransportObject.ServiceCallSolutions = solutionResponse?.Values;
            return serviceCallTransportObject;

        }

        /// <summary>
        /// Loads the activities linked to the call through SCL5, joins each to its OCLG record,
        /// resolves the employee and user names, and replaces the object's activity list with the
        /// result. The list is empty when no activities are linked.
        /// </summary>
        private ServiceCallTransportObject GetServiceCallActivities(ServiceCallTransportObject serviceCallTransportObject)
        {
            var activities = new List<B1Activity>();
            var escapedDatabase = serviceCallTransportObject.Database?.Replace("]", "]]");

            var sqlBuilder = _sqlHelper.InitializeSqlBuilder();
            sqlBuilder.AppendFormat("SELECT ");
            sqlBuilder.AppendFormat("T0.ClgID                              AS ActivityCode,");
            sqlBuilder.AppendFormat("T0.Line                               AS ServiceCallLineNumber,");
            sqlBuilder.AppendFormat("T1.CntctDate                          AS ActivityAddedDate,");
            sqlBuilder.AppendFormat("T1.Recontact                          AS ActivityStartDate,");
            sqlBuilder.AppendFormat("T1.BeginTime                          AS ActivityStartTime,");
            // A missing attendee id becomes -1 and a missing name becomes an empty string. The
            // assignment logic below tests for these sentinel values.
            sqlBuilder.AppendFormat("ISNULL(t1.AttendEmpl,-1)              AS Employee,");
            sqlBuilder.AppendFormat("ISNULL(t1.AttendUser,-1)              AS B1User,");
            sqlBuilder.AppendFormat("ISNULL(t2.lastName,'')                AS EmployeeName,");
            sqlBuilder.AppendFormat("ISNULL(t3.U_NAME,'')                  AS UserName,");
            sqlBuilder.AppendFormat("T1.RecurPat                           AS Recurring,");
            sqlBuilder.AppendFormat("T1.Notes                              AS Content");
            sqlBuilder.AppendFormat("FROM [{0}].dbo.SCL5 T0", escapedDatabase);
            // An inner join, so a link row in SCL5 without a matching OCLG record is dropped.
            sqlBuilder.AppendFormat("JOIN [{0}].dbo.OCLG T1 ON T1.ClgCode = T0.ClgID",escapedDatabase);
            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OHEM T2 ON T1.AttendEmpl = T2.empID", escapedDatabase);
            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OUSR T3 ON T1.AttendUser = T3.USERID", escapedDatabase);
            sqlBuilder.AppendFormat("WHERE T0.SrvcCallId = @CallId");
            var command = new DataLayerCommand(sqlBuilder.ToString());
            command.AddParameter("@CallId", serviceCallTransportObject.ServiceCallCallId);
            using (var readers = _dataLayerInstance.GetRecords(command))
            {
                foreach (var row in readers.Rows)
                {
                    var activity = new B1Activity();
                    
                    var activityCode = row.GetValueAsInteger("ActivityCode");
                    var line = row.GetValueAsInteger("ServiceCallLineNumber");
                    var activityAddedDate = row.GetValueAsDateTime("ActivityAddedDate");
                    var activityStartDate = row.GetValueAsDateTime("ActivityStartDate");
                    // The start time column is read as a string and parsed into a date-time
                    // through B1Time.
                    var activityStartTime = new B1Time(row.GetValueAsString("ActivityStartTime").ToString(CultureInfo.InvariantCulture)).GetAsDateTime();


                    
                    var selectedActivityUserTypeAndId = new SelectedActivityUserTypeAndId();
                    var employeeId = row.GetValueAsInteger("Employee");
                    var userId = row.GetValueAsInteger("B1User");
                    var employeeName = row.GetValueAsString("EmployeeName");
                    var userName = row.GetValueAsString("UserName");
                    var name = String.Empty;
                    // An attending employee takes priority over an attending user. When both are
                    // -1, the id and user type keep their defaults and the name stays empty.
                    if (employeeId != -1)
                    {
                        selectedActivityUserTypeAndId.Id = employeeId;
                        selectedActivityUserTypeAndId.UserType = UserType.Employee;
                        name = employeeName;
                    }
                    else if (userId != -1)
                    {
                        selectedActivityUserTypeAndId.Id = userId;
                        selectedActivityUserTypeAndId.UserType = UserType.User;
                        name = userName;
                    }

                    var recurringString = row.GetValueAsString("Recurring");
                    // Maps the recurrence letter case-insensitively, with A meaning yearly. Any
                    // letter not listed leaves the value at None.
                    var recurring = RecurrenceType.None;
                    switch (recurringString.ToUpperInvariant())
                    {
                        case "N":
                            recurring = RecurrenceType.None;
                            break;
                        case "D":
                            recurring = RecurrenceType.Daily;
                            break;
                        case "W":
                            recurring = RecurrenceType.Weekly;
                            break;
                        case "M":
                            recurring = RecurrenceType.Monthly;
                            break;
                        case "A":
                            recurring = RecurrenceType.Yearly;
                            break;
                    }

                    var content = row.GetValueAsString("Content");

                    activity.ActivityCode = activityCode;
                    activity.LineNumber = line;
                    activity.ActivityAddedDate = activityAddedDate;
                    activity.ActivityStartDate = activityStartDate;
                    activity.ActivityStartTime = activityStartTime;
                    activity.SelectedActivityUserTypeAndId = selectedActivityUserTypeAndId;
                    activity.RecurrenceType = recurring;
                    activity.Content = content;
                    activity.Name = name;

                    activities.Add(activity);

                }
            }
            // The activity list is replaced, not appended to, so calling this again on the same
            // object does not duplicate entries.
            serviceCallTransportObject.Activities = activities;
            return serviceCallTransportObject;
        }

    }
}
