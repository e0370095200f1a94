/*
 * Handles service calls on the server side. Creation and updates go through the DI API worker,
 * while a single call, its activities and solutions, the lists of open calls and the lookup lists
 * are read straight from company databases with SQL. Each read gets a data layer for the API key
 * from DatabaseFactoryController, builds its text with SqlBuilder, binds call and user ids as
 * parameters, and maps every result row into transport or response objects. GetExistingServiceCall
 * fills one ServiceCallTransportObject and then passes that same object through
 * GetServiceCallActivities and GetServiceCallSolutions, each of which adds one property. Database
 * names appear in the text as bracketed identifiers and as quoted literals rather than parameters,
 * so they go through EscapeIdentifier or EscapeLiteral first.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using B1Outlook.Server.Model;
using B1Outlook.Shared.Model.Request.Objects;
using B1Outlook.Shared.Model.Response.Objects;
using B1Outlook.Shared.Model.Shared;
using B1Connector.Interface.Model;
using B1Connector.Shared.Control;
using Elderix.Utilities;
using Connector.Web.Shared.Model;
using SBO.DataAccess;

namespace B1Outlook.Server.Control
{
    /// <summary>
    /// A set of static entry points with no fields, so nothing is shared between calls and the
    /// public methods can be called independently and in any order. The two private helpers are
    /// called only from GetExistingServiceCall.
    /// </summary>
    public class ServiceCallController
    {
        /// <summary>
        /// Creates a call in the database named by the request. Connection details come from the
        /// header plus that database name, the write is handed to the DiApiWorkerController
        /// singleton, and the id it returns is sent back with the request's card code and database
        /// so the caller can match the response to its request.
        /// </summary>
        public static NewServiceCallResponse AddNewServiceCall(HeaderPacket headerPacket,
                                                               NewServiceCallRequest newServiceCallRequest)
        {
            var connectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(headerPacket,
                                                                                                              newServiceCallRequest.DataBase);
            // An exception from the worker propagates out of this method, so no response object is
            // built when the write fails.
            var serviceCallCallId = DiApiWorkerController.Instance.AddNewServiceCall(connectionInformation,
                                                                                     newServiceCallRequest);

            return new NewServiceCallResponse(newServiceCallRequest.ServiceCallTransportObject.CardCode,
                                              newServiceCallRequest.DataBase,
                                              serviceCallCallId);
        }

        /// <summary>
        /// Unlike the add path, only the transport object is passed to the worker. The response
        /// echoes the call id taken from the request, not a value read back after the update.
        /// </summary>
        public static UpdateServiceCallResponse UpdateServiceCall(HeaderPacket headerPacket,
                                                                  UpdateServiceCallRequest updateServiceCallRequest)
        {
            var connectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(headerPacket,
                                                                                                              updateServiceCallRequest.DataBase);
            DiApiWorkerController.Instance.UpdateServiceCall(connectionInformation,
                                                             updateServiceCallRequest.ServiceCallTransportObject);

            return new UpdateServiceCallResponse(updateServiceCallRequest.ServiceCallTransportObject.ServiceCallCallId,
                                                 updateServiceCallRequest.DataBase);
        }

        /// <summary>
        /// Returns the service calls a user should handle as MyOpenObject entries. A call is
        /// included when the user is its direct assignee or a member of the queue the call sits in.
        /// All values come from one query against the named database, with the user id bound as a
        /// parameter.
        /// </summary>
        public static List<MyOpenObject> GetMyOpenServiceCalls(string apikey, string database,
                                                               UserIdentificationObject userIdentificationObject)
        {
            var myOpenObjects = new List<MyOpenObject>();
            // The factory type derived from the API key only decides whether an isolation-level
            // statement is put in front of the query. The SELECT text that follows is the same for
            // every type.
            var factoryType = DatabaseFactoryController.GetFactoryType(apikey);
            var sqlBuilder = new SqlBuilder();
            if (factoryType == FactoryType.HANA)
            {
                sqlBuilder.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            }
            // Every alias selected here matches a name read back in the row loop below. DueDate,
            // Amount and Currency are selected as null so every row still offers those columns to
            // the reader.
            sqlBuilder.AppendFormat("SELECT T0.customer AS CardCode,");
            sqlBuilder.AppendFormat("T0.custmrName AS CardName,");
            sqlBuilder.AppendFormat("T0.objType AS ObjType,");
            sqlBuilder.AppendFormat("T0.callID AS PrimaryKey,");
            sqlBuilder.AppendFormat("T0.DocNum AS Number,");
            sqlBuilder.AppendFormat("T0.createDate AS Date, ");
            sqlBuilder.AppendFormat("null AS DueDate, ");
            sqlBuilder.AppendFormat("null AS Amount,");
            sqlBuilder.AppendFormat("null AS Currency, ");
            sqlBuilder.AppendFormat("T0.subject AS Description, ");
            // For a call routed to a queue (isQueue = 'Y'), the responsible name is that of the
            // queue's manager, reached through OQUE T2 and OUSR T3. Otherwise it is the assignee's
            // user name through OUSR T1. For example, a queued call in a queue managed by user 7
            // shows user 7's name even when an assignee is also set.
            sqlBuilder.AppendFormat("CASE WHEN T0.isQueue = 'Y' THEN T3.U_NAME ELSE T1.U_NAME END AS Responsible,");
            sqlBuilder.AppendFormat("T0.priority AS Status,");
            // ISNULL with -1 turns a missing user reference into -1 rather than null for this and
            // the following user columns.
            sqlBuilder.AppendFormat("ISNULL(T0.assignee,-1) AS HandledBy,");
            sqlBuilder.AppendFormat("T0.userSign AS CreatedBy,");
            sqlBuilder.AppendFormat("ISNULL(T0.userSign2,-1) AS UpdatedBy,");
            sqlBuilder.AppendFormat("ISNULL(T0.respAssign,-1) AS AssignedForResponse,");
            sqlBuilder.AppendFormat("ISNULL(T0.responder,-1) AS IsResponder");
            // The parameter is overwritten with its escaped form, so every FROM and JOIN below
            // places the name, with any ']' doubled, inside the brackets.
            database = EscapeIdentifier(database);
            sqlBuilder.AppendFormat("FROM [{0}].dbo.OSCL T0 ", database);
            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OUSR T1 ON T0.assignee = T1.INTERNAL_K ", database);
            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OQUE T2 ON T0.Queue = T2.queueID ", database);
            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OUSR T3 ON T2.manager = T3.INTERNAL_K ", database);
            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OQUE T4 ON T0.Queue = T4.queueID ", database);
            // The member test sits inside the LEFT JOIN, so T5 only ever holds the current user's
            // membership rows for the call's queue. A call whose queue does not list the user
            // still passes the join, with T5 null.
            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.QUE1 T5 ON T4.queueID = T5.queueID AND T5.member = @UserId ", database);
            // Calls with status -1 are excluded. Of the rest, a call is kept when the user is its
            // assignee or when the queue join found the user as a member. With user 5: a call
            // assigned to 5 is kept; a call assigned to 9 in a queue listing 5 is kept; a call
            // assigned to 9 in a queue without 5 is dropped.
            sqlBuilder.AppendFormat("WHERE T0.status <> -1 AND (T0.assignee = @UserId OR T5.member = @UserId)");
          

            var dataLayer = DatabaseFactoryController.GetDataLayer(apikey);
            var dataLayerCommand = new DataLayerCommand(sqlBuilder.ToString());
            var salesPersonId = userIdentificationObject.SalesPersonId;
            dataLayerCommand.AddParameter("@SalesPersonId", salesPersonId);
            var employeeId = userIdentificationObject.EmployeeId;
            dataLayerCommand.AddParameter("@OwnerId", employeeId);
            var userId = userIdentificationObject.UserId;
            // @UserId occurs three times in the text and is bound once here, and every occurrence
            // takes this value.
            dataLayerCommand.AddParameter("@UserId", userId);

            // The using block disposes the reader even when a row conversion throws. In that case
            // the exception leaves the method and no partial list is returned.
            using (var dataLayerReader = dataLayer.GetRecords(dataLayerCommand))
            {
                foreach (var row in dataLayerReader.Rows)
                {
                    // The stored object type number is cast directly to ObjectType with no mapping
                    // table, so its numeric value must line up with the enum's values.
                    var objectType = (ObjectType) row.GetValueAsInteger("ObjType");
                    var primaryKey = row.GetValueAsInteger("PrimaryKey");
                    var number = row.GetValueAsInteger("Number");
                    var date = row.GetValueAsDateTime("Date");
                    var dueDate = row.GetValueAsDateTime("DueDate");
                    var amount = row.GetValueAsDouble("Amount");
                    var currency = row.GetValueAsString("Currency");
                    var description = row.GetValueAsString("Description");
                    var responsible = row.GetValueAsString("Responsible");
                    var status = row.GetValueAsString("Status");
                    var cardCode = row.GetValueAsString("CardCode");
                    var cardName = row.GetValueAsString("CardName");
                    // The three trailing boolean arguments are the same constant values for every
                    // service call row.
                    myOpenObjects.Add(new MyOpenObject(objectType,
                                                       primaryKey,
                                                       number,
                                                       date,
                                                       dueDate,
                                                       amount,
                                                       currency,
                                                       description,
                                                       responsible,
                                                       status,
                                                       cardCode,
                                                       cardName,
                                                       false,
                                                       false,
                                                       true));
                }
            }

            // When no call matches, this is an empty list, never null.
            return myOpenObjects;
        }

        public static ExistingServiceCallResponse GetExistingServiceCall(string apiKey, ExistingServiceCallRequest request)
        {
            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            var database = request.Database;
            var udfValueLookup = new Dictionary<string, UdfValue>();
            // Fills udfValueLookup as a side effect and returns a select-list fragment written
            // against the alias T0. The lookup drives the UDF loop further down, so the fragment
            // and the lookup must come from this one call for their column names to agree.
            var udfSqlsForDbAndTable = UdfController.GetUdfSqlForDbAndTable(dataLayer, database, "OSCL", udfValueLookup, false, "T0");

            // Created before the query so that, after the using block, the activity and solution
            // helpers receive the object filled inside it.
            var serviceCallTransportObject = new ServiceCallTransportObject();

            // The raw request.Database is kept for the transport object and for the UDF lookup.
            // Only the escaped copy goes into the SQL text.
            var escapedDatabase = EscapeIdentifier(request.Database);
            var detailsSqlBuilder = new SqlBuilder();
            detailsSqlBuilder.AppendFormat("SELECT ");
            detailsSqlBuilder.AppendFormat("T0.callID                              AS ServiceCallCode,");
            detailsSqlBuilder.AppendFormat("T0.DocNum                              AS DocNum,");
            detailsSqlBuilder.AppendFormat("T0.status                              AS Status,");
            // A missing assignee or technician becomes 0 here, unlike the -1 used by the
            // open-calls query, so in this object 0 stands for unassigned.
            detailsSqlBuilder.AppendFormat("ISNULL(T0.assignee,0)                 AS AssignedToUserId,");
            detailsSqlBuilder.AppendFormat("ISNULL(T0.technician,0)               AS AssignedToEmployeeId,");
            // The UDF fragment is spliced between two fixed columns. Its aliases have to be
            // U_<alias> and U_<alias>_RELATEDVALUE, because those are the names the UDF loop reads
            // from the record.
            detailsSqlBuilder.AppendFormat(udfSqlsForDbAndTable);
            detailsSqlBuilder.AppendFormat("T0.customer                           AS CardCode,");
            detailsSqlBuilder.AppendFormat("T0.custmrName                         AS CardName,");
            detailsSqlBuilder.AppendFormat("T0.contctCode                         AS ContactCode,");
            detailsSqlBuilder.AppendFormat("T0.subject                            AS Subject,");
            detailsSqlBuilder.AppendFormat("T0.descrption                         AS Remarks,");
            detailsSqlBuilder.AppendFormat("T0.priority                           AS Priority,");
            detailsSqlBuilder.AppendFormat("T0.origin                             AS OriginId,");
            detailsSqlBuilder.AppendFormat("T0.problemTyp                         AS ProblemTypeId,");
            detailsSqlBuilder.AppendFormat("T0.callType                           AS CallTypeId,");
            detailsSqlBuilder.AppendFormat("T0.createDate                         AS StartDate,");
            detailsSqlBuilder.AppendFormat("T0.Series                             AS SeriesCode,");
            detailsSqlBuilder.AppendFormat("T1.SeriesName                         AS SeriesName");
            detailsSqlBuilder.AppendFormat("FROM [{0}].dbo.OSCL T0", escapedDatabase);
            // This is an inner join on the numbering series. A call whose Series has no NNM1 row
            // yields no record, and the method then returns null just as for a missing call.
            detailsSqlBuilder.AppendFormat("JOIN [{0}].dbo.NNM1 T1 ON T0.Series = T1.Series ", escapedDatabase);
            detailsSqlBuilder.AppendFormat("WHERE T0.callID = @CallId");

            var detailsDataLayerCommand = new DataLayerCommand(detailsSqlBuilder.ToString());
            detailsDataLayerCommand.AddParameter("@CallId",
                                                 request.ServiceCallRequestInfo.ServiceCallNumber);

            // GetRecord is used because callID identifies a single call, so at most one row is
            // expected.
            using (var dataLayerRecord = dataLayer.GetRecord(detailsDataLayerCommand))
            {
                // Returning from inside the using block still disposes the record before the null
                // reaches the caller.
                if (dataLayerRecord.HasRow == false)
                {
                    return null;
                }

                var serviceCallCode = dataLayerRecord.GetValueAsInteger("ServiceCallCode");
                var docNum = dataLayerRecord.GetValueAsInteger("DocNum");
                var status = dataLayerRecord.GetValueAsInteger("Status");
                var assignedToUserId = dataLayerRecord.GetValueAsInteger("AssignedToUserId");
                var assignedToEmployeeId = dataLayerRecord.GetValueAsInteger("AssignedToEmployeeId");
                var cardCode = dataLayerRecord.GetValueAsString("CardCode");
                var cardName = dataLayerRecord.GetValueAsString("CardName");
                var contactCode = dataLayerRecord.GetValueAsInteger("ContactCode");
                var subject = dataLayerRecord.GetValueAsString("Subject");
                var remarks = dataLayerRecord.GetValueAsString("Remarks");
                var numberingSeriesCode = dataLayerRecord.GetValueAsInteger("SeriesCode");
                var numberingSeriesName = dataLayerRecord.GetValueAsString("SeriesName");
                // Only the series code and name come from the database. The remaining constructor
                // arguments are fixed empty, false or zero values for every call read here.
                var numberingSeries = new NumberingSeries(numberingSeriesCode,
                                                          numberingSeriesName,
                                                          DocumentType.aServiceCall,
                                                          false,
                                                          string.Empty,
                                                          string.Empty,
                                                          string.Empty,
                                                          0);
                // The stored priority is a letter code mapped to PriorityType below.
                var priorityString = dataLayerRecord.GetValueAsString("Priority");
                var priority = PriorityType.Low;
                // The comparison is made on the upper-cased text, and any value that matches no
                // case keeps the Low default. For example, 'm' becomes 'M' and gives Medium, 'h'
                // gives High, and 'X' or an empty string stays Low.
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
                var originId = dataLayerRecord.GetValueAsInteger("OriginId");
                var problemTypeId = dataLayerRecord.GetValueAsInteger("ProblemTypeId");
                var callTypeId = dataLayerRecord.GetValueAsInteger("CallTypeId");
                var startDate = dataLayerRecord.GetValueAsDateTime("StartDate");

                // Holds one filled UdfValue per entry of udfValueLookup, in the lookup's
                // enumeration order.
                var udfValues = new List<UdfValue>();

                foreach (var udfValuePair in udfValueLookup)
                {
                    // Values are set on a clone rather than on the lookup's own entry, and the
                    // clone is what goes into the result.
                    var udfValue = udfValuePair.Value.Clone();

                    // UDF columns come back under the alias prefixed with "U_". For example, alias
                    // Region is read from U_Region, and its display text from
                    // U_Region_RELATEDVALUE.
                    var udfColumnName = "U_"+udfValuePair.Value.Alias;

                    // Only the property that matches the UDF's type is filled. A type outside the
                    // five handled here throws ArgumentOutOfRangeException, which fails the whole
                    // read, not just that field.
                    switch (udfValuePair.Value.Type)
                    {
                        case UdfType.Alphanumeric:
                        case UdfType.Memo:
                            udfValue.ValueAsString = dataLayerRecord.GetValueAsString(udfColumnName);
                            break;
                        case UdfType.Integer:
                            udfValue.ValueAsInteger = dataLayerRecord.GetValueAsInteger(udfColumnName);
                            break;
                        case UdfType.Float:
                            udfValue.ValueAsDouble = dataLayerRecord.GetValueAsDouble(udfColumnName);
                            break;
                        case UdfType.Date:
                            udfValue.ValueAsDateTime = dataLayerRecord.GetValueAsDateTime(udfColumnName);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    // The related display value is read for every UDF, whatever its type.
                    udfValue.RelatedTableDisplayValue = dataLayerRecord.GetValueAsString(udfColumnName+"_RELATEDVALUE");

                    udfValues.Add(udfValue);
                }

                // DataBase keeps the unescaped name from the request, and the helpers escape it
                // again themselves when they build their SQL.
                serviceCallTransportObject.DataBase = request.Database;
                serviceCallTransportObject.ServiceCallCallId = serviceCallCode;
                serviceCallTransportObject.DocNum = docNum;
                // StatusId is the raw numeric status, which can be matched against the lists from
                // GetServiceCallStatuses for the same database.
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
                // The update list is always returned empty. The stored UDF data is carried only by
                // UdfValues.
                serviceCallTransportObject.UdfUpdateRequests = new List<UdfUpdateRequest>();
                serviceCallTransportObject.UdfValues = udfValues;
            }

            // Get activities
            var activitiesServiceCallTransportObject = GetServiceCallActivities(apiKey, serviceCallTransportObject);
            // Get solutions
            var solutionsAndActivitiesServiceCallTransportObject = GetServiceCallSolutions(apiKey, activitiesServiceCallTransportObject);

            // Both helpers write into the object they receive and return that same object, so the
            // value passed here is the one built above, now carrying activities and solutions. The
            // callback object from the request is echoed back unchanged.
            return new ExistingServiceCallResponse(request.Database,
                                                   solutionsAndActivitiesServiceCallTransportObject,
                                                   request.CallBackIdentificationObject);
        }

        /// <summary>
        /// Sets ServiceCallSolutions to the solution ids linked to the call in SCL1, in the order
        /// the data layer returns them, and returns the same object. DataBase and ServiceCallCallId
        /// must already be set. With no linked rows the list is empty, not null.
        /// </summary>
        private static ServiceCallTransportObject GetServiceCallSolutions(string apikey,
                                                      ServiceCallTransportObject serviceCallTransportObject)
        {
            var solutions = new List<int>();
            var solutionsSqlBuilder = new SqlBuilder();
            solutionsSqlBuilder.AppendFormat("SELECT T0.solutionID AS SolutionId");
            solutionsSqlBuilder.AppendFormat("FROM [{0}].dbo.SCL1 T0", EscapeIdentifier(serviceCallTransportObject.DataBase));
            solutionsSqlBuilder.AppendFormat("WHERE T0.srvcCallID = @CallId");

            // Each helper asks for its own data layer from the API key rather than reusing the
            // caller's instance.
            var solutionsDataLayer = DatabaseFactoryController.GetDataLayer(apikey);
            var solutionsDataLayerCommand = new DataLayerCommand(solutionsSqlBuilder.ToString());
            solutionsDataLayerCommand.AddParameter("@CallId", serviceCallTransportObject.ServiceCallCallId);
            using (var dataLayerReader = solutionsDataLayer.GetRecords(solutionsDataLayerCommand))
            {
                foreach (var dataLayerReaderRow in dataLayerReader.Rows)
                {
                    var solutionId = dataLayerReaderRow.GetValueAsInteger("SolutionId");
                    solutions.Add(solutionId);
                }
            }

            serviceCallTransportObject.ServiceCallSolutions = solutions;

            return serviceCallTransportObject;
        }

        /// <summary>
        /// Builds one B1Activity for each activity linked to the call in SCL5, joining the activity
        /// record for dates, time, attendee, recurrence and notes, then stores the list on the
        /// passed object and returns that same object. DataBase and ServiceCallCallId must already
        /// be set.
        /// </summary>
        private static ServiceCallTransportObject GetServiceCallActivities(string apikey,
                                                      ServiceCallTransportObject serviceCallTransportObject)
        {
            var activities = new List<B1Activity>();
            var escapedDatabase = EscapeIdentifier(serviceCallTransportObject.DataBase);
            var activitySqlBuilder = new SqlBuilder();
            activitySqlBuilder.AppendFormat("SELECT ");
            activitySqlBuilder.AppendFormat("T0.ClgID                              AS ActivityCode,");
            activitySqlBuilder.AppendFormat("T0.Line                               AS ServiceCallLineNumber,");
            activitySqlBuilder.AppendFormat("T1.CntctDate                          AS ActivityAddedDate,");
            activitySqlBuilder.AppendFormat("T1.Recontact                          AS ActivityStartDate,");
            activitySqlBuilder.AppendFormat("T1.BeginTime                          AS ActivityStartTime,");
            // ISNULL gives -1 ids and empty names when the activity has no attendee employee or
            // user. The loop below tests those -1 values to choose who the activity is credited
            // to.
            activitySqlBuilder.AppendFormat("ISNULL(t1.AttendEmpl,-1)              AS Employee,");
            activitySqlBuilder.AppendFormat("ISNULL(t1.AttendUser,-1)              AS B1User,");
            activitySqlBuilder.AppendFormat("ISNULL(t2.lastName,'')                AS EmployeeName,");
            activitySqlBuilder.AppendFormat("ISNULL(t3.U_NAME,'')                  AS UserName,");
            activitySqlBuilder.AppendFormat("T1.RecurPat                           AS Recurring,");
            activitySqlBuilder.AppendFormat("T1.Notes                              AS Content");
            activitySqlBuilder.AppendFormat("FROM [{0}].dbo.SCL5 T0", escapedDatabase);
            // Inner join: a link row in SCL5 whose activity is missing from OCLG is left out. The
            // employee and user joins are outer joins, so activities without either still appear.
            activitySqlBuilder.AppendFormat("JOIN [{0}].dbo.OCLG T1 ON T1.ClgCode = T0.ClgID", escapedDatabase);
            activitySqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OHEM T2 ON T1.AttendEmpl = T2.empID", escapedDatabase);
            activitySqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OUSR T3 ON T1.AttendUser = T3.USERID", escapedDatabase);
            activitySqlBuilder.AppendFormat("WHERE T0.SrvcCallId = @CallId");

            var activityDataLayer = DatabaseFactoryController.GetDataLayer(apikey);
            var activityDataLayerCommand = new DataLayerCommand(activitySqlBuilder.ToString());
            activityDataLayerCommand.AddParameter("@CallId", serviceCallTransportObject.ServiceCallCallId);

            using (var dataLayerReader = activityDataLayer.GetRecords(activityDataLayerCommand))
            {
                foreach (var dataLayerReaderRow in dataLayerReader.Rows)
                {
                    var b1Activity = new B1Activity();

                    var activityCode = dataLayerReaderRow.GetValueAsInteger("ActivityCode");
                    var lineNumber = dataLayerReaderRow.GetValueAsInteger("ServiceCallLineNumber");
                    var activityAddedDate = dataLayerReaderRow.GetValueAsDateTime("ActivityAddedDate");
                    var activityStartDate = dataLayerReaderRow.GetValueAsDateTime("ActivityStartDate");
                    // BeginTime is read as text and parsed by B1Time into a DateTime. The ToString
                    // call on a string returns the same string.
                    var activityStartTimeString = dataLayerReaderRow.GetValueAsString("ActivityStartTime");
                    var b1Time = new B1Time(activityStartTimeString.ToString(CultureInfo.InvariantCulture));
                    var activityStartTime = b1Time.GetAsDateTime();

                    var selectedActivityUserTypeAndId = new SelectedActivityUserTypeAndId();
                    var employeeId = dataLayerReaderRow.GetValueAsInteger("Employee");
                    var userId = dataLayerReaderRow.GetValueAsInteger("B1User");
                    var employeeName = dataLayerReaderRow.GetValueAsString("EmployeeName");
                    var userName = dataLayerReaderRow.GetValueAsString("UserName");
                    var assignedToString = string.Empty;

                    // The employee takes priority over the user: when both are set, the activity
                    // is credited to the employee. When neither is set, both ids stay -1,
                    // SelectedActivityUserTypeAndId keeps its defaults and Name stays empty. For
                    // example, Employee 12 with B1User 3 gives type Employee, id 12 and the
                    // employee's last name.
                    if (employeeId != -1)
                    {
                        selectedActivityUserTypeAndId.Id = employeeId;
                        selectedActivityUserTypeAndId.UserType = UserType.Employee;
                        assignedToString = employeeName;
                    }
                    else if (userId != -1)
                    {
                        selectedActivityUserTypeAndId.Id = userId;
                        selectedActivityUserTypeAndId.UserType = UserType.User;
                        assignedToString = userName;
                    }


                    var recurring = dataLayerReaderRow.GetValueAsString("Recurring");
                    var recurrencePattern = RecurrencePattern.Once;
                    // Single-letter codes map to patterns: N, D, W, M, and A for Yearly. Any other
                    // code, upper-cased first, keeps the Once default.
                    switch (recurring.ToUpperInvariant())
                    {
                        case "N": recurrencePattern = RecurrencePattern.Once; break;
                        case "D": recurrencePattern = RecurrencePattern.Daily; break;
                        case "W": recurrencePattern = RecurrencePattern.Weekly; break;
                        case "M": recurrencePattern = RecurrencePattern.Monthly; break;
                        case "A": recurrencePattern = RecurrencePattern.Yearly; break;
                    }
                    var content = dataLayerReaderRow.GetValueAsString("Content");

                    b1Activity.ActivityCode = activityCode;
                    b1Activity.LineNumber = lineNumber;
                    b1Activity.ActivityAddedDate = activityAddedDate;
                    b1Activity.ActivityStartDate = activityStartDate;
                    b1Activity.ActivityStartTime = activityStartTime;
                    b1Activity.SelectedActivityUserTypeAndId = selectedActivityUserTypeAndId;
                    b1Activity.RecurrencePattern = recurrencePattern;
                    b1Activity.Content = content;
                    // Name holds the display name of whoever was chosen above, so it is empty when
                    // no attendee is set.
                    b1Activity.Name = assignedToString;

                    activities.Add(b1Activity);
                }
            }

            // Replaces any existing Activities list. It is empty when the call has no linked
            // activities.
            serviceCallTransportObject.Activities = activities;

            return serviceCallTransportObject;
        }

        /// <summary>
        /// Returns the service call origins of every database in the request from one UNION ALL
        /// query. Each origin carries the name of the database it came from, because ids repeat
        /// across databases.
        /// </summary>
        public static ServiceCallOriginsResponse GetServiceCallOrigins(string apikey, ServiceCallOriginsRequest request)
        {
            var serviceCallOrigins = new List<ServiceCallOrigin>();

            var singleQuerySqlBuilder = new SqlBuilder();
            // Puts UNION ALL between branches but not in front of the first one. With databases A
            // and B the text reads SELECT … FROM [A].dbo.OSCO T0 UNION ALL SELECT … FROM
            // [B].dbo.OSCO T0.
            var firstpassed = true;
            foreach (var database in request.DataBases)
            {
                if (firstpassed)
                {
                    firstpassed = false;
                }
                else
                {
                    singleQuerySqlBuilder.AppendFormat("UNION ALL");
                }
                // The database name is emitted as a quoted literal so each row reports its source.
                // Quotes are doubled by EscapeLiteral, so a'b becomes 'a''b'.
                singleQuerySqlBuilder.AppendFormat("SELECT T0.originID, '{0}' AS DatabaseName, ", EscapeLiteral(database));
                singleQuerySqlBuilder.AppendFormat("T0.Name ");
                singleQuerySqlBuilder.AppendFormat("FROM [{0}].dbo.OSCO T0", EscapeIdentifier(database));
            }


            // With an empty DataBases list the command text is empty. No parameters are bound,
            // because everything variable is already escaped into the text.
            var dataLayer = DatabaseFactoryController.GetDataLayer(apikey);
            var dataLayerCommand = new DataLayerCommand(singleQuerySqlBuilder.ToString());
            using (var dataLayerReader = dataLayer.GetRecords(dataLayerCommand))
            {
                foreach (var dataLayerReaderRow in dataLayerReader.Rows)
                {
                    // Columns are read under the names the query produces: originID has no alias,
                    // and Name and DatabaseName come from every UNION branch.
                    var id = dataLayerReaderRow.GetValueAsInteger("originID");
                    var name = dataLayerReaderRow.GetValueAsString("Name");
                    var databaseName = dataLayerReaderRow.GetValueAsString("DatabaseName");

                    var serviceCallOrigin = new ServiceCallOrigin(id, name, databaseName);
                    serviceCallOrigins.Add(serviceCallOrigin);
                }
            }

            return new ServiceCallOriginsResponse(serviceCallOrigins);
        }

        /// <summary>
        /// Returns service call statuses for all requested databases with the same single UNION ALL
        /// query pattern as GetServiceCallOrigins, reading OSCS and tagging each row with its
        /// database name.
        /// </summary>
        public static ServiceCallStatusesResponse GetServiceCallStatuses(string apikey, ServiceCallStatusesRequest request)
        {
            var serviceCallStatuses = new List<ServiceCallStatus>();

            var singleQuerySqlBuilder = new SqlBuilder();
            var firstpassed = true;
            foreach (var database in request.DataBases)
            {
                if (firstpassed)
                {
                    firstpassed = false;
                }
                else
                {
                    singleQuerySqlBuilder.AppendFormat("UNION ALL");
                }
                // Each branch selects the same three columns in the same order, which UNION ALL
                // needs to combine the branches.
                singleQuerySqlBuilder.AppendFormat("SELECT T0.statusID, '{0}' AS DatabaseName, ", EscapeLiteral(database));
                singleQuerySqlBuilder.AppendFormat("T0.Name ");
                singleQuerySqlBuilder.AppendFormat("FROM [{0}].dbo.OSCS T0", EscapeIdentifier(database));
            }


            var dataLayer = DatabaseFactoryController.GetDataLayer(apikey);
            var dataLayerCommand = new DataLayerCommand(singleQuerySqlBuilder.ToString());
            using (var dataLayerReader = dataLayer.GetRecords(dataLayerCommand))
            {
                foreach (var dataLayerReaderRow in dataLayerReader.Rows)
                {
                    var id = dataLayerReaderRow.GetValueAsInteger("statusID");
                    var name = dataLayerReaderRow.GetValueAsString("Name");
                    var databaseName = dataLayerReaderRow.GetValueAsString("DatabaseName");

                    var serviceCallOrigin = new ServiceCallStatus(id, name, databaseName);
                    serviceCallStatuses.Add(serviceCallOrigin);
                }
            }

            return new ServiceCallStatusesResponse(serviceCallStatuses);
        }

        /// <summary>
        /// Returns problem types for all requested databases with the same UNION ALL pattern,
        /// reading OSCP and aliasing the id column as ProblemTypeId for the reader below.
        /// </summary>
        public static ServiceCallProblemTypesResponse GetServiceCallProblemTypes(string apikey,
                                                                                 ServiceCallProblemTypesRequest request)
        {
            var serviceCallProblemTypes = new List<ServiceCallProblemType>();

            var singleQuerySqlBuilder = new SqlBuilder();
            var firstpassed = true;
            foreach (var database in request.DataBases)
            {
                if (firstpassed)
                {
                    firstpassed = false;
                }
                else
                {
                    singleQuerySqlBuilder.AppendFormat("UNION ALL");
                }
                singleQuerySqlBuilder.AppendFormat("SELECT T0.prblmTypID AS ProblemTypeId, '{0}' AS DatabaseName, ", EscapeLiteral(database));
                singleQuerySqlBuilder.AppendFormat("T0.Name ");
                singleQuerySqlBuilder.AppendFormat("FROM [{0}].dbo.OSCP T0", EscapeIdentifier(database));
            }


            var dataLayer = DatabaseFactoryController.GetDataLayer(apikey);
            var dataLayerCommand = new DataLayerCommand(singleQuerySqlBuilder.ToString());
            using (var dataLayerReader = dataLayer.GetRecords(dataLayerCommand))
            {
                foreach (var dataLayerReaderRow in dataLayerReader.Rows)
                {
                    var id = dataLayerReaderRow.GetValueAsInteger("ProblemTypeId");
                    var name = dataLayerReaderRow.GetValueAsString("Name");
                    var databaseName = dataLayerReaderRow.GetValueAsString("DatabaseName");

                    var serviceCallProblemType = new ServiceCallProblemType(id, name, databaseName);
                    serviceCallProblemTypes.Add(serviceCallProblemType);
                }
            }

            return new ServiceCallProblemTypesResponse(serviceCallProblemTypes);
        }

        /// <summary>
        /// Returns call types for all requested databases with the same UNION ALL pattern, reading
        /// OSCT and tagging each row with its database name.
        /// </summary>
        public static ServiceCallCallTypesResponse GetServiceCallCallTypes(string apikey,
                                                                           ServiceCallCallTypesRequest request)
        {
            var serviceCallCallTypes = new List<ServiceCallCallType>();

            var singleQuerySqlBuilder = new SqlBuilder();
            var firstpassed = true;
            foreach (var database in request.DataBases)
            {
                if (firstpassed)
                {
                    firstpassed = false;
                }
                else
                {
                    singleQuerySqlBuilder.AppendFormat("UNION ALL");
                }
                singleQuerySqlBuilder.AppendFormat("SELECT T0.callTypeID AS CallTypeId, '{0}' AS DatabaseName, ", EscapeLiteral(database));
                singleQuerySqlBuilder.AppendFormat("T0.Name ");
                singleQuerySqlBuilder.AppendFormat("FROM [{0}].dbo.OSCT T0", EscapeIdentifier(database));
            }


            var dataLayer = DatabaseFactoryController.GetDataLayer(apikey);
            var dataLayerCommand = new DataLayerCommand(singleQuerySqlBuilder.ToString());
            using (var dataLayerReader = dataLayer.GetRecords(dataLayerCommand))
            {
                foreach (var dataLayerReaderRow in dataLayerReader.Rows)
                {
                    var id = dataLayerReaderRow.GetValueAsInteger("CallTypeID");
                    var name = dataLayerReaderRow.GetValueAsString("Name");
                    var databaseName = dataLayerReaderRow.GetValueAsString("DatabaseName");

                    var serviceCallCallType = new ServiceCallCallType(id, name, databaseName);
                    serviceCallCallTypes.Add(serviceCallCallType);
                }
            }

            return new ServiceCallCallTypesResponse(serviceCallCallTypes);
        }


        /// <summary>
        /// Returns the solution entries (OSLT) of every requested database in one UNION ALL query,
        /// each joined with its status row from OSST and tagged with its database name, for the
        /// caller to keep as a cached list.
        /// </summary>
        public static ServiceCallSolutionsResponse GetServiceCallSolutionsForCache(string apikey,
                                                                                   ServiceCallSolutionsRequest request)
        {
            var  serviceCallSolutionTransportObjects = new List<ServiceCallSolution>();

            var singleQuerySqlBuilder = new SqlBuilder();
            var firstpassed = true;
            foreach (var database in request.DataBases)
            {
                if (firstpassed)
                {
                    firstpassed = false;
                }
                else
                {
                    singleQuerySqlBuilder.AppendFormat("UNION ALL");
                }

                // Every branch produces the same nine columns in the same order, so the branches
                // line up under UNION ALL.
                singleQuerySqlBuilder.AppendFormat("SELECT ");
                singleQuerySqlBuilder.AppendFormat("T0.SltCode                AS SolutionCode,");
                singleQuerySqlBuilder.AppendFormat("T0.ItemCode               AS ItemCode,");
                singleQuerySqlBuilder.AppendFormat("T1.Descriptio             AS StatusDescription,");
                singleQuerySqlBuilder.AppendFormat("T1.Number                 AS StatusNumber,");
                singleQuerySqlBuilder.AppendFormat("T0.Subject                AS SolutionSubject,");
                singleQuerySqlBuilder.AppendFormat("T0.Symptom                AS SolutionSymptom,");
                singleQuerySqlBuilder.AppendFormat("T0.Cause                  AS Cause,");
                singleQuerySqlBuilder.AppendFormat("T0.Descriptio             AS Description,");
                // DatabaseName is the last select item, so it has no trailing comma before FROM.
                singleQuerySqlBuilder.AppendFormat("'{0}'                     AS DatabaseName", EscapeLiteral(database));
                singleQuerySqlBuilder.AppendFormat("FROM [{0}].dbo.OSLT T0", EscapeIdentifier(database));
                // A LEFT JOIN keeps solutions whose StatusNum has no OSST row. For those rows the
                // status description and number come back null from the database.
                singleQuerySqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OSST T1 ON T1.Number = T0.StatusNum", EscapeIdentifier(database));
            }


            var dataLayer = DatabaseFactoryController.GetDataLayer(apikey);
            var dataLayerCommand = new DataLayerCommand(singleQuerySqlBuilder.ToString());
            using (var dataLayerReader = dataLayer.GetRecords(dataLayerCommand))
            {
                foreach (var dataLayerReaderRow in dataLayerReader.Rows)
                {
                    var serviceCallCode = dataLayerReaderRow.GetValueAsInteger("SolutionCode");
                    var itemCode = dataLayerReaderRow.GetValueAsString("ItemCode");
                    var statusDescription = dataLayerReaderRow.GetValueAsString("StatusDescription");
                    var statusNumber = dataLayerReaderRow.GetValueAsInteger("StatusNumber");
                    var solutionSubject = dataLayerReaderRow.GetValueAsString("SolutionSubject");
                    var solutionSymptom = dataLayerReaderRow.GetValueAsString("SolutionSymptom");
                    var cause = dataLayerReaderRow.GetValueAsString("Cause");
                    var description = dataLayerReaderRow.GetValueAsString("Description");

                    // The database name is read straight from the row, so each solution stays tied
                    // to the database it was read from even when codes repeat across databases.
                    var serviceCallSolutionTransportObject = new ServiceCallSolution(dataLayerReaderRow.GetValueAsString("DatabaseName"),
                                                                                     serviceCallCode,
                                                                                     itemCode,
                                                                                     statusDescription,
                                                                                     statusNumber,
                                                                                     solutionSubject,
                                                                                     solutionSymptom,
                                                                                     cause,
                                                                                     description);
                    serviceCallSolutionTransportObjects.Add(serviceCallSolutionTransportObject);
                }
            }

            return new ServiceCallSolutionsResponse(serviceCallSolutionTransportObjects);
        }

        /// <summary>
        /// Doubles each closing bracket so the name stays a single identifier inside [ ]. For
        /// example, a]b becomes a]]b and appears in the SQL as [a]]b]. A null name comes back as
        /// null, and all other characters are left unchanged.
        /// </summary>
        private static string EscapeIdentifier(string name)
        {
            return name == null ? null : name.Replace("]", "]]");
        }

        /// <summary>
        /// Doubles each single quote so the value stays one string literal between quotes. For
        /// example, a'b becomes a''b. A null value comes back as null.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
