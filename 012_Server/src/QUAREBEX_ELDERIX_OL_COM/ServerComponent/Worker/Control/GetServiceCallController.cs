/*
 * Reads one service call from OSCL, together with its numbering series, its user-defined fields,
 * its linked activities and its solutions, and returns them as a ServiceCallTransportObject inside
 * an ExistingServiceCallResponse. Get first asks InternalUdfController for a SQL fragment and
 * fills a dictionary describing the table's UDFs. It then splices that fragment into the main
 * SELECT and uses the dictionary to read the UDF columns back out of the single result row. The
 * populated object then passes in sequence through GetServiceCallActivities, which queries SCL5
 * joined to OCLG, and GetServiceCallSolutions, which delegates to ServiceCallSolutionsController.
 * Both of these rely on the database name and call id that Get has already set on the object.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Elderix.Utilities;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using SBO.DataAccess;
using ServerComponent.Shared.Model;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control
{
    /// <summary>
    /// Handles a request that names one service call by its primary key. When the call is missing
    /// it returns null instead of throwing.
    /// </summary>
    public class GetServiceCallController: IDataGetController<ExistingServiceCallRequest, ExistingServiceCallResponse>
    {
        private readonly IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;
        /// <summary>
        /// Supplies both the UDF column SQL and the UDF descriptions. Get uses them together so
        /// that the columns it selects and the values it reads back line up.
        /// </summary>
        private readonly InternalUdfController _internalUdfController;

        public GetServiceCallController(IDataLayerInstance dataLayerInstance)
        {
            this._dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
            _internalUdfController = new InternalUdfController(dataLayerInstance);
        }

        /// <summary>
        /// The three steps run in a fixed order. The main query fills Database and
        /// ServiceCallCallId, and the activity and solution lookups then read those two values back
        /// from the same object.
        /// </summary>
        public ExistingServiceCallResponse Get(HeaderPacket header, ExistingServiceCallRequest request)
        {
            // Starts empty and is filled by GetUdfSqlForDbAndTable as a side effect. Each entry
            // then drives one iteration of the UDF read loop below.
            var udfsForServiceCallCommand = new Dictionary<string, UdfValue>();
            var udfs = _internalUdfController.GetUdfSqlForDbAndTable(new UdfsRequest(request.DatabaseToWorkWith, "OSCL"), udfsForServiceCallCommand);

            // Created before the query but returned only when a row is found. On a miss, the early
            // return null means the activities and solutions are never looked up.
            var returnTransportValue = new ServiceCallTransportObject();

            var sqlCommand = _sqlHelper.InitializeSqlBuilder();
            // The escaped name is used only inside [ ] in the FROM and JOIN clauses. The request
            // value itself is what gets stored on the returned object.
            var database = EscapeIdentifier(request.DatabaseToWorkWith);

            sqlCommand.AppendFormat("SELECT T0.callID AS ServiceCallCode,");
            sqlCommand.AppendFormat("T0.DocNum\tAS DocNum,");
            sqlCommand.AppendFormat("T0.status\tAS Status,");
            sqlCommand.AppendFormat("ISNULL(T0.assignee,0) AS AssignedToUserId,");
            sqlCommand.AppendFormat("ISNULL(T0.technician,0) AS AssignedToEmployeeId,");
            // The UDF fragment goes into the middle of the column list, between the assignee
            // columns and the customer columns. The loop further down expects it to produce
            // columns named U_ plus each UDF alias.
            sqlCommand.AppendFormat(udfs);
            sqlCommand.AppendFormat("T0.customer AS CardCode,");
            sqlCommand.AppendFormat("T0.custmrName\tAS CardName,");
            sqlCommand.AppendFormat("T0.contctCode AS ContactCode,");
            sqlCommand.AppendFormat("T0.subject AS Subject,");
            sqlCommand.AppendFormat("T0.descrption AS Remarks,");
            sqlCommand.AppendFormat("T0.priority AS Priority,");
            sqlCommand.AppendFormat("T0.origin AS OriginId,");
            sqlCommand.AppendFormat("T0.problemTyp AS ProblemTypeId,");
            sqlCommand.AppendFormat("T0.ProSubType AS ProblemSubTypeId,");
            sqlCommand.AppendFormat("T0.isQueue,");
            sqlCommand.AppendFormat("T0.Queue,");
            sqlCommand.AppendFormat("T0.callType AS CallTypeId,");
            sqlCommand.AppendFormat("T0.createDate AS StartDate,");
            sqlCommand.AppendFormat("T0.Series AS SeriesCode,");
            sqlCommand.AppendFormat("T1.SeriesName AS SeriesName");
            sqlCommand.AppendFormat("FROM [{0}].dbo.OSCL T0", database);
            // This is an inner JOIN, so a call whose Series has no matching NNM1 row produces no
            // result row. Get then returns null just as if the call did not exist.
            sqlCommand.AppendFormat("JOIN [{0}].dbo.NNM1 T1 ON T0.Series = T1.Series ", database);
            sqlCommand.AppendFormat("WHERE T0.callID = @CallId");

            var sqlCommandText = new DataLayerCommand(sqlCommand.ToString());
            // Only the call id is passed as a parameter. The database name is written into the SQL
            // text itself.
            sqlCommandText.AddParameter("@CallId", request.PrimaryKey);

            using (var sqlResult = _dataLayerInstance.GetRecord(sqlCommandText))
            {
                // A missing call is reported to the caller as a null response, not as an
                // exception.
                if (!sqlResult.HasRow) { return null; }

                var serviceCallCode = sqlResult.GetValueAsInteger("ServiceCallCode");
                var docNum = sqlResult.GetValueAsInteger("DocNum");
                var statusId = sqlResult.GetValueAsInteger("Status");
                var assigneeUserId = sqlResult.GetValueAsInteger("AssignedToUserId");
                var technicianEmployeeId = sqlResult.GetValueAsInteger("AssignedToEmployeeId");
                var cardCode = sqlResult.GetValueAsString("CardCode");
                var cardName = sqlResult.GetValueAsString("CardName");
                var contactCode = sqlResult.GetValueAsInteger("ContactCode");
                var subject = sqlResult.GetValueAsString("Subject");
                var remarks = sqlResult.GetValueAsString("Remarks");

                var seriesCode = sqlResult.GetValueAsInteger("SeriesCode");
                var seriesName = sqlResult.GetValueAsString("SeriesName");

                var isQueue = sqlResult.GetValueAsBoolean("isQueue");
                var queue = sqlResult.GetValueAsString("Queue");

                // Only the code and name come from the database. The type is fixed to
                // ServiceCalls, and every other argument is a constant false, empty string or
                // zero.
                var numSeries = new NumberingSeries(seriesCode, seriesName, DocumentType.ServiceCalls, false, string.Empty, string.Empty, string.Empty, 0);

                var priorityString = sqlResult.GetValueAsString("Priority");
                
                // Low is both the starting value and the fallback, so a priority string other than
                // H or M in any case is treated as Low.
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

                var originId = sqlResult.GetValueAsInteger("OriginId");
                var problemTypeId = sqlResult.GetValueAsInteger("ProblemTypeId");
                var problemSubTypeId = sqlResult.GetValueAsInteger("ProblemSubTypeId");
                var callTypeId = sqlResult.GetValueAsInteger("CallTypeId");
                var startDate = sqlResult.GetValueAsDateTime("StartDate");

                var udfValues = new List<IUdfValue>();

                // Iterates over the UDF descriptions gathered at the start. Each one produces
                // exactly one IUdfValue, in the dictionary's enumeration order.
                foreach (var udf in udfsForServiceCallCommand)
                {
                    // Values are written onto the object returned by Clone, not onto the
                    // dictionary entry itself, and that clone is what goes into the result list.
                    var udfValue = udf.Value.Clone();
                    // For example, a UDF with alias "Region" is read from column "U_Region", and
                    // its display text from "U_Region_RELATEDVALUE".
                    var udfKey = "U_" + udf.Value.Alias;

                    switch (udf.Value.Type)
                    {
                        case UdfType.Text:
                        case UdfType.LinkedTable:
                            udfValue.ValueAsString = sqlResult.GetValueAsString(udfKey);
                            break;
                        case UdfType.Numeric:
                            udfValue.ValueAsInteger = sqlResult.GetValueAsInteger(udfKey);
                            break;
                        case UdfType.Decimal:
                            udfValue.ValueAsDouble = sqlResult.GetValueAsDouble(udfKey);
                            break;
                        case UdfType.Date:
                            udfValue.ValueAsDateTime = sqlResult.GetValueAsDateTime(udfKey);
                            break;
                        // A UDF type outside the five listed ones throws and aborts the whole Get.
                        // No partial result is returned.
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    // The related display value is read for every UDF type, not only for
                    // LinkedTable.
                    udfValue.RelatedTableDisplayValue = sqlResult.GetValueAsString(udfKey + "_RELATEDVALUE");

                    udfValues.Add(udfValue);
                }

                returnTransportValue.Database = request.DatabaseToWorkWith;
                returnTransportValue.ServiceCallCallId = serviceCallCode;
                returnTransportValue.DocNum = docNum;
                returnTransportValue.StatusId = statusId;
                returnTransportValue.AssigneeUserId = assigneeUserId;
                returnTransportValue.TechnicianEmployeeId = technicianEmployeeId;
                returnTransportValue.CardCode = cardCode;
                returnTransportValue.CardName = cardName;
                returnTransportValue.ContactCode = contactCode;
                returnTransportValue.Subject = subject;
                returnTransportValue.Remarks = remarks;
                returnTransportValue.Priority = priority;
                returnTransportValue.OriginId = originId;
                returnTransportValue.ProblemTypeId = problemTypeId;
                returnTransportValue.ProblemSubTypeId = problemSubTypeId;
                returnTransportValue.CallTypeId = callTypeId;
                returnTransportValue.StartDate = startDate;
                returnTransportValue.NumberingSeries = numSeries;
                returnTransportValue.IsQueue = isQueue;
                returnTransportValue.Queue = queue;
                // UdfUpdateRequests starts as an empty list. This read path fills only UdfValues.
                returnTransportValue.UdfUpdateRequests = new List<IUdfUpdateRequest>();
                returnTransportValue.UdfValues = udfValues;
            }

            // Must run after the assignments above, because the activity query takes its database
            // and call id from this object.
            returnTransportValue = GetServiceCallActivities(returnTransportValue);

            // The object returned here is the same instance passed in, now also carrying the
            // solutions.
            var existingResult = GetServiceCallSolutions(returnTransportValue);

            return new ExistingServiceCallResponse(request.DatabaseToWorkWith, existingResult);
        }

        /// <summary>
        /// Fills Activities from SCL5, one B1Activity per line that joins to OCLG, and returns the
        /// same instance it received. A call with no lines gets an empty list rather than null.
        /// </summary>
        private ServiceCallTransportObject GetServiceCallActivities(ServiceCallTransportObject serviceCallTransportObject)
        {
            var activities = new List<IB1Activity>();
            
            var sqlCommand = _sqlHelper.InitializeSqlBuilder();
            var database = EscapeIdentifier(serviceCallTransportObject.Database);

            sqlCommand.AppendFormat("SELECT ");
            sqlCommand.AppendFormat("T0.ClgID                              AS ActivityCode,");
            sqlCommand.AppendFormat("T0.Line                               AS ServiceCallLineNumber,");
            sqlCommand.AppendFormat("T1.CntctDate                          AS ActivityAddedDate,");
            sqlCommand.AppendFormat("T1.Recontact                          AS ActivityStartDate,");
            sqlCommand.AppendFormat("T1.BeginTime                          AS ActivityStartTime,");
            // As in the main activity query, -1 stands for "no employee" or "no user".
            // EmployeeName and UserName default to '' when the OHEM or OUSR row is absent.
            sqlCommand.AppendFormat("ISNULL(t1.AttendEmpl,-1)              AS Employee,");
            sqlCommand.AppendFormat("ISNULL(t1.AttendUser,-1)              AS B1User,");
            sqlCommand.AppendFormat("ISNULL(t2.lastName,'')                AS EmployeeName,");
            sqlCommand.AppendFormat("ISNULL(t3.U_NAME,'')                  AS UserName,");
            sqlCommand.AppendFormat("T1.RecurPat                           AS Recurring,");
            sqlCommand.AppendFormat("T1.Notes                              AS Content");
            sqlCommand.AppendFormat("FROM [{0}].dbo.SCL5 T0", database);
            // This is an inner JOIN, so an SCL5 line whose ClgID has no OCLG row is dropped from
            // the list.
            sqlCommand.AppendFormat("JOIN [{0}].dbo.OCLG T1 ON T1.ClgCode = T0.ClgID", database);
            sqlCommand.AppendFormat("LEFT JOIN [{0}].dbo.OHEM T2 ON T1.AttendEmpl = T2.empID", database);
            sqlCommand.AppendFormat("LEFT JOIN [{0}].dbo.OUSR T3 ON T1.AttendUser = T3.USERID", database);
            sqlCommand.AppendFormat("WHERE T0.SrvcCallId = @CallId");

            var sqlCommandText = new DataLayerCommand(sqlCommand.ToString());
            sqlCommandText.AddParameter("@CallId", serviceCallTransportObject.ServiceCallCallId);

            using (var sqlResult = _dataLayerInstance.GetRecords(sqlCommandText))
            {
                foreach (var sqlRow in sqlResult.Rows)
                {
                    var activity = new B1Activity();
                    
                    var activityCode = sqlRow.GetValueAsInteger("ActivityCode");
                    var lineNumber = sqlRow.GetValueAsInteger("ServiceCallLineNumber");
                    var addedDate = sqlRow.GetValueAsDateTime("ActivityAddedDate");
                    var startDate = sqlRow.GetValueAsDateTime("ActivityStartDate");

                    // We Need to create a datetime from what we know and B! will handle that.
                    var startTime = new B1Time(sqlRow.GetValueAsString("ActivityStartTime").ToString(CultureInfo.InvariantCulture)).GetAsDateTime();

                    var selectedActivityUserTypeAndId = new SelectedActivityUserTypeAndId();
                    var employeeId = sqlRow.GetValueAsInteger("Employee");
                    var userId = sqlRow.GetValueAsInteger("B1User");
                    var employeeName = sqlRow.GetValueAsString("EmployeeName");
                    var userName = sqlRow.GetValueAsString("UserName");

                    var name = string.Empty;
                    // The employee takes precedence here. The user is used only when there is no
                    // employee, and Name comes from the same source as Id.
                    if (employeeId != -1)
                    {
                        selectedActivityUserTypeAndId.Id = employeeId;
                        selectedActivityUserTypeAndId.UserType = UserType.BusinessPartnerAsContact;
                        name = employeeName;
                    }
                    else
                    {
                        if (userId != -1)
                        {
                            selectedActivityUserTypeAndId.Id = userId;
                            selectedActivityUserTypeAndId.UserType = UserType.B1User;
                            name = userName;
                        }
                    }

                    var recurring = sqlRow.GetValueAsString("Recurring");
                    // Same mapping as in the related-activities controller: any letter other than
                    // D, W, M or A, in any case, gives None.
                    var recurringType = RecurrenceType.None;

                    switch (recurring.ToUpperInvariant())
                    {
                        case "N":
                            recurringType = RecurrenceType.None;
                            break;
                        case "D":
                            recurringType = RecurrenceType.Day;
                            break;
                        case "W":
                            recurringType = RecurrenceType.Weekly;
                            break;
                        case "M":
                            recurringType = RecurrenceType.Monthly;
                            break;
                        case "A":
                            recurringType = RecurrenceType.Annually;
                            break;
                    }

                    var content = sqlRow.GetValueAsString("Content");

                    activity.ActivityCode = activityCode;
                    activity.LineNumber = lineNumber;
                    activity.ActivityAddedDate = addedDate;
                    activity.ActivityStartDate = startDate;
                    activity.ActivityStartTime = startTime;
                    activity.SelectedActivityUserTypeAndId = selectedActivityUserTypeAndId;
                    activity.RecurrenceType = recurringType;
                    activity.Content = content;
                    activity.Name = name;

                    activities.Add(activity);
                }
            }

            // Replaces whatever Activities held before with the list built here.
            serviceCallTransportObject.Activities = activities;

            return serviceCallTransportObject;
        }

        /// <summary>
        /// Fetches the solutions through ServiceCallSolutionsController, using the same data layer
        /// and this call's database and id.
        /// </summary>
        private ServiceCallTransportObject GetServiceCallSolutions(ServiceCallTransportObject serviceCallTransportObject)
        {
            var serviceCallSolutionsRequest = new ServiceCallSolutionsRequest(serviceCallTransportObject.Database, serviceCallTransportObject.ServiceCallCallId);

            var solutions = new ServiceCallSolutionsController(_dataLayerInstance);

            // A new, empty HeaderPacket is passed instead of the caller's header, so the solutions
            // lookup runs without the original request header.
            var solutionResponse = solutions.Get(new HeaderPacket(), serviceCallSolutionsRequest);

            // When the solutions controller returns null, ServiceCallSolutions is set to null
            // instead of an empty collection.
            serviceCallTransportObject.ServiceCallSolutions = solutionResponse?.Values;

            return serviceCallTransportObject;
        }

        /// <summary>
        /// Doubles each "]" so the database name can be placed inside [ ] without ending the
        /// bracket early. For example, "x]y" becomes "x]]y". A null input returns null.
        /// </summary>
        private static string EscapeIdentifier(string value)
        {
            return value?.Replace("]", "]]");
        }
    }
}
