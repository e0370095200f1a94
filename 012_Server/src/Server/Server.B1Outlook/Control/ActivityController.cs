/*
 * Reads and writes activity records for client requests against one or more company databases.
 * Creating and updating activities goes through connection details resolved by
 * SubscriptionController and the DiApiWorkerController singleton. Lookups build SQL text with
 * SqlBuilder, run it on the data layer chosen by the API key, and map each row into response
 * models. Database names are embedded in the SQL text, so they pass through EscapeIdentifier or
 * EscapeLiteral first, while record keys and user ids go in as command parameters. The methods
 * share no state, and each call stands alone.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using B1Connector.Interface.Model;
using B1Connector.Shared.Control;
using B1Outlook.Shared.Model.Request.Objects;
using B1Outlook.Shared.Model.Response;
using B1Outlook.Shared.Model.Response.Objects;
using B1Outlook.Shared.Model.Shared;
using Elderix.Utilities;

namespace B1Outlook.Server.Control
{
    /// <summary>
    /// Stateless entry points for activity operations; every method takes what it needs (header
    /// packet or API key plus the request) as arguments.
    /// </summary>
    public static class ActivityController
    {
        #region Methods

        /// <summary>
        /// Returns the new activity's number as a string, together with a summary object that
        /// repeats the request's activity kind and remarks, so the caller can show the result
        /// without reading it back.
        /// </summary>
        internal static NewActivityResponse AddNewActivity(Connector.Web.Shared.Model.HeaderPacket headerPacket, NewActivityRequest request)
        {
            /* Connection information */
            SapConnectionInformation sapConnectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(headerPacket, request.DataBase);

            /* Create the activity */
            string activityNumberAsString = DiApiWorkerController.Instance.AddNewActivity(sapConnectionInformation, request.ActivityTransportObject);

            // The activity kind is passed as its enum name via ToString(), for example
            // Activity.Meeting becomes "Meeting". The request's callback object is handed back
            // unchanged so the client can match this response to its request.
            NewActivityResponse newActivityResponse = new NewActivityResponse(activityNumberAsString, request.DataBase,
                new B1ActivityForSalesOpportunity(activityNumberAsString, request.ActivityTransportObject.Activity.ToString(),
                    request.ActivityTransportObject.Remarks), request.CallBackIdentificationObject);

            return newActivityResponse;
        }

        /// <summary>
        /// Writes the changes through the worker and reports the request's ActivityCode back as a
        /// string, with the database and callback object taken from the request.
        /// </summary>
        internal static UpdateActivityResponse UpdateActivity(Connector.Web.Shared.Model.HeaderPacket headerPacket, UpdateActivityRequest request)
        {
            /* Connection information */
            SapConnectionInformation sapConnectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(headerPacket,
                request.DataBase);

            /* Update activity */
            DiApiWorkerController.Instance.UpdateActivity(sapConnectionInformation, request.ActivityTransportObject);

            // The response carries no data read back from the database; it only echoes values from
            // the request.
            return new UpdateActivityResponse(request.ActivityTransportObject.ActivityCode.ToString(),
                request.DataBase, request.CallBackIdentificationObject);
        }

        /// <summary>
        /// Gathers activity types from several databases in one query by joining one SELECT per
        /// database with UNION ALL. Each row is tagged with the database it came from.
        /// </summary>
        internal static ActivityTypesResponse GetActivityTypes(string apikey, ActivityTypesRequest request)
        {
            // The results accumulate here in the order the reader returns them, and the list is
            // empty if the query yields no rows.
            var activityTypes = new List<ActivityType>();
            SqlBuilder sb = new SqlBuilder();

            // Tracks whether a SELECT has been written yet, so that UNION ALL goes only between
            // SELECTs. For databases ["A", "B"] the text becomes SELECT ... 'A' ... FROM
            // [A].dbo.OCLT T0 UNION ALL SELECT ... 'B' ... FROM [B].dbo.OCLT T0. If DataBases is
            // empty, the command text stays empty.
            bool firstRound = true;
            foreach (string database in request.DataBases)
            {
                if (firstRound)
                {
                    firstRound = false;
                }
                else
                {
                    sb.AppendFormat("UNION ALL");
                }

                // The database name appears twice: once as a quoted string literal for the
                // DatabaseName column, and once inside bracket delimiters as the database part of
                // the table name. Each spot uses its own escaping rule.
                sb.AppendFormat("SELECT T0.Code, T0.Name, '{0}' AS DatabaseName ", EscapeLiteral(database));
                sb.AppendFormat("FROM [{0}].dbo.OCLT T0", EscapeIdentifier(database));
            }

            SBO.DataAccess.DataLayerInstance dataLayer = DatabaseFactoryController.GetDataLayer(apikey);
            SBO.DataAccess.DataLayerCommand command = new SBO.DataAccess.DataLayerCommand(sb.ToString());

            // The reader is disposed when the block ends, so all rows must be copied into model
            // objects inside this block.
            using (SBO.DataAccess.IDataLayerReader reader = dataLayer.GetRecords(command))
            {
                foreach (SBO.DataAccess.IDataLayerReaderRow row in reader.Rows)
                {
                    int code = row.GetValueAsInteger("Code");
                    string name = row.GetValueAsString("Name");
                    string databaseName = row.GetValueAsString("DatabaseName");

                    var activityType = new ActivityType(code, name, databaseName);

                    activityTypes.Add(activityType);
                }
            }

            return new ActivityTypesResponse(activityTypes);
        }

        /// <summary>
        /// Works like GetActivityTypes but reads the OCLS table. It also reads each subject's Type
        /// column, so every subject keeps its owning type next to its code, name and source
        /// database.
        /// </summary>
        internal static ActivitySubjectsResponse GetActivitySubjects(string apikey, ActivitySubjectsRequest request)
        {
            var activitySubjects = new List<ActivitySubject>();
            SqlBuilder sb = new SqlBuilder();

            // Same first-round flag as in GetActivityTypes: UNION ALL goes before every SELECT
            // except the first.
            bool firstRound = true;
            foreach (string database in request.DataBases)
            {
                if (firstRound)
                {
                    firstRound = false;
                }
                else
                {
                    sb.AppendFormat("UNION ALL");
                }

                // A single SELECT is spread over several appends here: code, then name and
                // database tag, then type, then FROM.
                sb.AppendFormat("SELECT T0.Code, ");
                sb.AppendFormat("T0.Name, '{0}' AS DatabaseName, ", EscapeLiteral(database));
                sb.AppendFormat("T0.Type");
                sb.AppendFormat("FROM [{0}].dbo.OCLS T0", EscapeIdentifier(database));
            }

            SBO.DataAccess.DataLayerInstance dataLayer = DatabaseFactoryController.GetDataLayer(apikey);
            SBO.DataAccess.DataLayerCommand command = new SBO.DataAccess.DataLayerCommand(sb.ToString());

            using (SBO.DataAccess.IDataLayerReader reader = dataLayer.GetRecords(command))
            {
                foreach (SBO.DataAccess.IDataLayerReaderRow row in reader.Rows)
                {
                    int code = row.GetValueAsInteger("Code");
                    string name = row.GetValueAsString("Name");
                    int type = row.GetValueAsInteger("Type");
                    string databaseName = row.GetValueAsString("DatabaseName");

                    var activitySubject = new ActivitySubject(code, name, type, databaseName);

                    activitySubjects.Add(activitySubject);
                }
            }

            return new ActivitySubjectsResponse(activitySubjects);
        }

        /// <summary>
        /// Loads one activity by number from a single database and turns the row into an
        /// ActivityTransportObject. User-defined field values are returned along with it. If no row
        /// matches, a ServerException is thrown, so the returned list holds exactly one activity.
        /// </summary>
        internal static ExistingActivityResponse GetExistingActivity(string apiKey, ExistingActivityRequest request)
        {
            var activities = new List<ActivityTransportObject>();

            /* Create the parameters used in sql */
            var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
            var sb = new SqlBuilder();
            var database = request.Database;
            // This dictionary is passed to GetUdfSqlForDbAndTable and later iterated to read the
            // user-defined field columns. The SQL fragment and the read loop therefore rely on the
            // same set of fields.
            var udfList = new Dictionary<string, UdfValue>();
            var number = request.ActivityRequestInfo.ActivityNumber;

            // The returned fragment is spliced in right after ActivityCode, so the columns it
            // names sit between ActivityCode and CardCode in the select list.
            string udfSql = UdfController.GetUdfSqlForDbAndTable(dataLayer, database, "OCLG", udfList, false, "T0");

            sb.AppendFormat("SELECT T0.ClgCode AS ActivityCode, ");

            sb.AppendFormat(udfSql);

            sb.AppendFormat("T0.CardCode AS CardCode, ");
            sb.AppendFormat("T0.CntctCode AS ContactCode, ");
            sb.AppendFormat("T0.Action AS Activity,");
            sb.AppendFormat("T0.CntctType AS Type, ");
            sb.AppendFormat("T0.CntctSbjct AS Subject, ");
            sb.AppendFormat("T0.Details AS Remarks,");
            sb.AppendFormat("T0.Recontact AS StartDate, ");
            sb.AppendFormat("T0.endDate AS EndDate,");
            sb.AppendFormat("T0.BeginTime AS StartTime,");
            sb.AppendFormat("T0.ENDTime AS EndTime,");
            sb.AppendFormat("T0.Notes AS Content,");
            // Null attendee ids become -1 so the reader always gets an integer; the -1 sentinel is
            // tested further down.
            sb.AppendFormat("ISNULL(T0.AttendEmpl,-1) AS Employee,");
            sb.AppendFormat("ISNULL(T0.AttendUser,-1) AS B1User,");
            sb.AppendFormat("T0.Reminder AS Reminder,");
            sb.AppendFormat("T0.RemType AS ReminderType,");
            sb.AppendFormat("T0.RemQty AS ReminderTime,");
            sb.AppendFormat("T0.prevActvty AS PreviousActivityNumber,");
            sb.AppendFormat("T0.RecurPat AS Recurring,");
            sb.AppendFormat("T0.Closed AS Closed,");
            sb.AppendFormat("T0.DocType AS LinkedDocType, ");
            sb.AppendFormat("T0.DocNum AS LinkedDocNum, ");
            sb.AppendFormat("T0.DocEntry AS LinkedDocEntry, ");
            sb.AppendFormat("T1.CardName AS CardName");
            // The business partner table is joined with LEFT JOIN, so an activity without a
            // matching partner is still found, with CardName read from a null column.
            sb.AppendFormat("FROM [{0}].dbo.OCLG T0", EscapeIdentifier(request.Database));
            sb.AppendFormat("LEFT JOIN [{0}].dbo.OCRD T1 ON T0.CardCode = T1.CardCode", EscapeIdentifier(request.Database));
            // The activity number goes in as a parameter rather than in the text; only the
            // database name is embedded.
            sb.AppendFormat("WHERE T0.ClgCode = @Number");

            var command = new SBO.DataAccess.DataLayerCommand(sb.ToString());
            command.AddParameter("@Number", number);

            using (var reader = dataLayer.GetRecord(command))
            {
                // A missing activity produces error code "BOYX_02" plus the database name, instead
                // of an empty response.
                if (reader.HasRow == false)
                {
                    var exception = new ServerException(string.Format("Activity with number {0} was not found.", number), "BOYX_02", request.Database);

                    throw exception;
                }

                /* Get values of read table */
                var ActivityCode = reader.GetValueAsInteger("ActivityCode");
                var CardCode = reader.GetValueAsString("CardCode");
                var ContactCode = reader.GetValueAsInteger("ContactCode");
                var activity = reader.GetValueAsString("Activity");

                /* Convert activity type to enum type */
                Activity Activity = Activity.Call;
                // Maps the stored single-letter activity code to the enum, case-insensitively. Any
                // letter not listed keeps the default Call, so for example "x" yields
                // Activity.Call.
                switch (activity.ToUpperInvariant())
                {
                    case "C": Activity = Activity.Call; break;
                    case "M": Activity = Activity.Meeting; break;
                    case "T": Activity = Activity.Task; break;
                    case "E": Activity = Activity.Note; break;
                    case "P": Activity = Activity.Campaign; break;
                    case "N": Activity = Activity.Other; break;
                }

                var Type = reader.GetValueAsInteger("Type");
                var Subject = reader.GetValueAsInteger("Subject");
                var Remarks = reader.GetValueAsString("Remarks");
                var StartDate = reader.GetValueAsDateTime("StartDate");
                var EndDate = reader.GetValueAsDateTime("EndDate");
                var StartTime = reader.GetValueAsInteger("StartTime");
                var EndTime = reader.GetValueAsInteger("EndTime");
                // Start and end times are stored as integers. They are formatted with the
                // invariant culture so the string handed to B1Time does not depend on the server's
                // culture, then converted to DateTime.
                var StartTimeAsDateTime = new B1Time(StartTime.ToString(CultureInfo.InvariantCulture)).GetAsDateTime();
                var EndTimeAsDateTime = new B1Time(EndTime.ToString(CultureInfo.InvariantCulture)).GetAsDateTime();
                var Content = reader.GetValueAsString("Content");

                var Employee = reader.GetValueAsInteger("Employee");
                var sua = new SelectedActivityUserTypeAndId();

                // An employee attendee is applied first and a user attendee second. If both
                // columns hold real ids, the B1User id and type overwrite the employee ones. If
                // both are -1, sua keeps its default values.
                if (Employee != -1)
                {
                    sua.Id = Employee;
                    sua.UserType = UserType.Employee;
                }

                var B1User = reader.GetValueAsInteger("B1User");
                if (B1User != -1)
                {
                    sua.Id = B1User;
                    sua.UserType = UserType.B1User;
                }

                var remi = reader.GetValueAsString("Reminder");
                // Only "Y" (in either case) counts as a reminder; any other value, including an
                // empty string, means false.
                var Reminder = remi.ToUpperInvariant().Equals("Y");

                var ReminderTypeAsString = reader.GetValueAsString("ReminderType");
                // Days is the fallback: only "M" selects minutes, and every other stored value
                // reads as days.
                ReminderType ReminderType = ReminderType.Days;
                if (ReminderTypeAsString.ToUpperInvariant().Equals("M"))
                {
                    ReminderType = ReminderType.Minutes;
                }

                var ReminderTime = reader.GetValueAsDouble("ReminderTime");
                var PreviousActivityNumber = reader.GetValueAsInteger("PreviousActivityNumber");
                var CardName = reader.GetValueAsString("CardName");

                var isClosedAsString = reader.GetValueAsString("Closed");
                var isClosed = false;
                // Closed is true only for "Y" or "y"; every other value leaves the activity open.
                if (isClosedAsString.ToUpperInvariant().Equals("Y"))
                {
                    isClosed = true;
                }

                var Recurring = reader.GetValueAsString("Recurring");
                RecurrencePattern RecurrencePattern = RecurrencePattern.Once;
                // Maps the stored recurrence letter to the enum. "A" means Year, and any letter
                // not listed stays Once.
                switch (Recurring.ToUpperInvariant())
                {
                    case "N": RecurrencePattern = RecurrencePattern.Once; break;
                    case "D": RecurrencePattern = RecurrencePattern.Day; break;
                    case "W": RecurrencePattern = RecurrencePattern.Week; break;
                    case "M": RecurrencePattern = RecurrencePattern.Month; break;
                    case "A": RecurrencePattern = RecurrencePattern.Year; break;
                }

                var newUdfList = new List<UdfValue>();
                //Build udfs
                foreach (var udfListValue in udfList)
                {
                    // Values are written into the result of Clone() rather than into the
                    // dictionary entry. Each field is read from the column "U_" plus its alias,
                    // for example alias Region gives column U_Region.
                    var user = udfListValue.Value.Clone();
                    var aliasKey = "U_" + udfListValue.Value.Alias;

                    // The field type decides which reader getter is used. A type outside the five
                    // handled cases throws ArgumentOutOfRangeException, and the whole lookup
                    // fails.
                    switch (udfListValue.Value.Type)
                    {
                        case UdfType.SqlVarchar:
                        case UdfType.AlphaNumeric:
                            user.ValueAsString = reader.GetValueAsString(aliasKey);
                            break;
                        case UdfType.Integer:
                            user.ValueAsInteger = reader.GetValueAsInteger(aliasKey);
                            break;
                        case UdfType.Double:
                            user.ValueAsDouble = reader.GetValueAsDouble(aliasKey);
                            break;
                        case UdfType.DateTime:
                            user.ValueAsDateTime = reader.GetValueAsDateTime(aliasKey);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    // Each field also has a companion column named with the suffix _RELATEDVALUE,
                    // for example U_Region_RELATEDVALUE, which supplies the display text of a
                    // related-table value.
                    user.RelatedTableDisplayValue = reader.GetValueAsString(aliasKey + "_RELATEDVALUE");

                    newUdfList.Add(user);
                }

                string linkedDocType = reader.GetValueAsString("LinkedDocType");
                string linkedDocNum = reader.GetValueAsString("LinkedDocNum");
                string linkedDocEntry = reader.GetValueAsString("LinkedDocEntry");

                // The update-request list is empty because this is a read, and only the UDF values
                // read above are filled in. The linked document fields are passed in
                // entry-then-number order, which differs from the order in which they were read.
                var ato = new ActivityTransportObject(database, ActivityCode, CardName, CardCode, ContactCode, Activity, Type, Subject, Remarks,
                    StartDate, EndDate, StartTimeAsDateTime, EndTimeAsDateTime, Content, sua, Reminder, ReminderType,
                    ReminderTime, isClosed, RecurrencePattern, PreviousActivityNumber, new List<UdfUpdateRequest>(), newUdfList, linkedDocType, linkedDocEntry, linkedDocNum);

                activities.Add(ato);
            }

            return new ExistingActivityResponse(request.Database, activities, request.CallBackIdentificationObject);
        }

        /// <summary>
        /// Lists the open activities assigned to the given employee or user in one database, sorted
        /// by activity number. Each item carries flags showing how it relates to the caller as
        /// sales person, employee or user.
        /// </summary>
        internal static List<MyOpenObject> GetMyOpenActivities(string apikey, string database, Model.UserIdentificationObject userIdentificationObject)
        {
            var activities = new List<MyOpenObject>();
            var factoryType = DatabaseFactoryController.GetFactoryType(apikey);

            var sb = new SqlBuilder();
            // The isolation-level statement is added only when the factory type is Hana; for other
            // factory types the text starts directly with the SELECT.
            if (factoryType == FactoryType.Hana)
            {
                sb.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            }
            sb.AppendFormat("SELECT T0.CardCode AS CardCode,");
            sb.AppendFormat("T5.CardName AS CardName,");
            // The constant 33 is returned as every row's object type and later cast to ObjectType,
            // so all items are marked with the same type.
            sb.AppendFormat("33 AS ObjType, ");
            sb.AppendFormat("T0.ClgCode AS PrimaryKey,");
            sb.AppendFormat("T0.ClgCode AS Number, ");
            sb.AppendFormat("T0.Recontact AS Date, ");
            sb.AppendFormat("T0.endDate AS DueDate, ");
            sb.AppendFormat("NULL AS Amount, ");
            sb.AppendFormat("NULL AS Currency, ");
            sb.AppendFormat("T0.Details AS Description,");
            // Responsible shows the employee's first and last name when no user is assigned, and
            // the assigned user's U_NAME otherwise.
            sb.AppendFormat("CASE WHEN T0.AttendUser IS NULL");
            sb.AppendFormat("THEN T2.firstName+' '+T2.lastName");
            sb.AppendFormat("ELSE T1.U_NAME END AS Responsible,");
            sb.AppendFormat("ISNULL(T0.Action,''),");
            sb.AppendFormat("ISNULL(T3.Name,''),");
            sb.AppendFormat("ISNULL(T4.Name,'') AS Status,");
            sb.AppendFormat("ISNULL(T0.SlpCode,-1) AS SalesPersonID, ");
            sb.AppendFormat("ISNULL(T0.AttendEmpl,-1) AS AssignedToEmployeeId,");
            sb.AppendFormat("ISNULL(T0.AttendUser,-1) AS AssignedToUserId, ");
            sb.AppendFormat("T0.UserSign AS UserId");
            sb.AppendFormat("FROM [{0}].dbo.OCLG T0 ", EscapeIdentifier(database));
            sb.AppendFormat("LEFT JOIN [{0}].dbo.OUSR T1 ON T0.AttendUser = T1.INTERNAL_K ", EscapeIdentifier(database));
            sb.AppendFormat("LEFT JOIN [{0}].dbo.OHEM T2 ON T0.AttendEmpl = T2.empID ", EscapeIdentifier(database));
            sb.AppendFormat("LEFT JOIN [{0}].dbo.OCLT T3 ON T0.CntctType = T3.Code ", EscapeIdentifier(database));
            sb.AppendFormat("LEFT JOIN [{0}].dbo.OCLS T4 ON T0.CntctSbjct = T4.Code", EscapeIdentifier(database));
            sb.AppendFormat("LEFT JOIN [{0}].dbo.OCRD T5 ON T0.CardCode = T5.CardCode  ", EscapeIdentifier(database));
            // Closed activities ('Y') are excluded. An activity qualifies if its attending
            // employee equals the caller's EmployeeId or its attending user equals the caller's
            // UserId.
            sb.AppendFormat("WHERE T0.Closed <> 'Y'");
            sb.AppendFormat("AND (");
            sb.AppendFormat("T0.AttendEmpl = @OwnerId");
            sb.AppendFormat("OR T0.AttendUser = @UserId)");

            var dataLayer = DatabaseFactoryController.GetDataLayer(apikey);
            var command = new SBO.DataAccess.DataLayerCommand(sb.ToString());
            // The sales person id is also kept in spslpCode for the per-row flag below; only
            // @OwnerId and @UserId appear in the WHERE text.
            var spslpCode = userIdentificationObject.SalesPersonId;
            command.AddParameter("@SalesPersonId", spslpCode);
            var employeeId = userIdentificationObject.EmployeeId;
            command.AddParameter("@OwnerId", employeeId);
            var userId = userIdentificationObject.UserId;
            command.AddParameter("@UserId", userId);

            using (var reader = dataLayer.GetRecords(command))
            {
                foreach (var row in reader.Rows)
                {
                    var ObjType = (ObjectType)row.GetValueAsInteger("ObjType");
                    var PrimaryKey = row.GetValueAsInteger("PrimaryKey");
                    var Number = row.GetValueAsInteger("Number");
                    var Date = row.GetValueAsDateTime("Date");
                    var DueDate = row.GetValueAsDateTime("DueDate");
                    var Amount = row.GetValueAsDouble("Amount");
                    var Currency = row.GetValueAsString("Currency");
                    var Description = row.GetValueAsString("Description");
                    var Responsible = row.GetValueAsString("Responsible");
                    var Status = row.GetValueAsString("Status");
                    var CardCode = row.GetValueAsString("CardCode");
                    var CardName = row.GetValueAsString("CardName");
                    var isSalesPersonActivity = false;
                    // SlpCode is mapped to -1 when null. Such a row is flagged only if the
                    // caller's SalesPersonId is also -1.
                    if (row.GetValueAsInteger("SalesPersonID") == spslpCode) { isSalesPersonActivity = true; }
                    var isEmployeeActivity = false;
                    if (row.GetValueAsInteger("AssignedToEmployeeId") == employeeId) { isEmployeeActivity = true; }
                    var isB1ActivityActivity = false;
                    int dbUserId = row.GetValueAsInteger("UserId");
                    int dbAssignedToUserId = row.GetValueAsInteger("AssignedToUserId");
                    // The row counts as the user's activity if the caller created it (UserSign) or
                    // is its assigned user. For example, with userId 5, a row created by user 5
                    // but assigned to employee 12 is flagged.
                    if (userId == dbUserId || userId == dbAssignedToUserId)
                    {
                        isB1ActivityActivity = true;
                    }

                    activities.Add(new MyOpenObject(ObjType, PrimaryKey, Number, Date, DueDate, Amount, Currency, Description, Responsible, Status, CardCode, CardName, isSalesPersonActivity, isEmployeeActivity, isB1ActivityActivity));
                }
            }

            // Sorting by PrimaryKey, which is the activity number, gives a stable ascending order
            // no matter how the database returned the rows.
            return activities.OrderBy(x => x.PrimaryKey).ToList();
        }

        /// <summary>
        /// Doubles every closing bracket so the name stays within the surrounding [ ] delimiters,
        /// for example "a]b" becomes "a]]b". Null stays null.
        /// </summary>
        private static string EscapeIdentifier(string name)
        {
            return name == null ? null : name.Replace("]", "]]");
        }

        /// <summary>
        /// Doubles single quotes so the value stays one SQL string literal inside '...', for
        /// example "O'Brien" becomes "O''Brien". Null stays null.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion
    }
}
