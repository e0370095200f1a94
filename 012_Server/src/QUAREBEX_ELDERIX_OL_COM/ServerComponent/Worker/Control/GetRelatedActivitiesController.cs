/*
 * Loads a set of activities by code from the OCLG table of a chosen company database and returns
 * each one as an ActivityTransportObject inside an ExistingActivityResponse. The query left-joins
 * OCRD and OCPR to get the card name and contact name. Get builds one parameterised SELECT and
 * then walks every returned row. For each row it maps letter codes to enums and merges separate
 * date and integer-time columns into DateTime values through B1Time. It also runs two more lookups
 * per row: an attachment query when the row has an attachment entry, and a UDF fetch through the
 * shared GetUdfController. The database name is placed in the SQL text inside square brackets,
 * after EscapeIdentifier has doubled any closing bracket in it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elderix.Utilities;
using Common.Interfaces;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using SBO.DataAccess;
using ServerComponent.Shared.Model;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control
{
    /// <summary>
    /// Serves one request type, RelatedActivitiesRequest, and answers with
    /// ExistingActivityResponse. Unlike the service call controller, it throws when nothing matches
    /// instead of returning null.
    /// </summary>
    public class GetRelatedActivitiesController : IDataGetController<RelatedActivitiesRequest, ExistingActivityResponse>
    {
        private readonly IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;
        /// <summary>
        /// Built once in the constructor and reused for the UDF lookup of every row that Get reads.
        /// </summary>
        private readonly GetUdfController _getUdfController;

        /// <summary>
        /// Every helper shares the injected data layer instance, so all queries issued by this
        /// controller go through the same connection source.
        /// </summary>
        public GetRelatedActivitiesController(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
            _getUdfController = new GetUdfController(_dataLayerInstance);
        }

        /// <summary>
        /// Returns one transport object per matching OCLG row, in the order the reader yields them.
        /// A code that matches no row is left out without an error, unless none of the codes match.
        /// </summary>
        public ExistingActivityResponse Get(HeaderPacket header, RelatedActivitiesRequest request)
        {
            var activityOjectsToReturn = new List<IActivityTransportObject>();
            // The codes come from the request in their given order. That order fixes which
            // placeholder each code is bound to further down.
            var relatedActivityCodes = request.RelatedActivities.Select(x => x.ActivityCode).ToList();
            // Used only to build the not-found message. For example, codes 5 and 9 become "5,9".
            var activityCodes = string.Join(",", relatedActivityCodes);
            // Creates one placeholder name per code from its index. For example, two codes give
            // "@ActivityCode0" and "@ActivityCode1", which are joined into the IN list and bound
            // to values in the loop below.
            var activityCodeParameters = relatedActivityCodes.Select((x, i) => "@ActivityCode" + i).ToList();
            var sqlCommand = _sqlHelper.InitializeSqlBuilder();
            // The escaped name is only used inside [ ] in the FROM and JOIN clauses. The unescaped
            // request value is still what the attachment, UDF and response objects receive.
            var database = EscapeIdentifier(request.DatabaseToWorkWith);

            sqlCommand.AppendFormat("SELECT T0.ClgCode AS ActivityCode, ");
            sqlCommand.AppendFormat("T0.CardCode AS CardCode, ");
            sqlCommand.AppendFormat("T0.CntctCode AS ContactCode, ");
            sqlCommand.AppendFormat("T0.CntctDate AS ContactDate, ");
            sqlCommand.AppendFormat("T0.CntctTime AS ContactTime, ");
            sqlCommand.AppendFormat("T0.Action AS Activity,");
            sqlCommand.AppendFormat("T0.CntctType AS Type, ");
            sqlCommand.AppendFormat("T0.CntctSbjct AS Subject, ");
            sqlCommand.AppendFormat("T0.Details AS Remarks,");
            sqlCommand.AppendFormat("T0.Recontact AS StartDate, ");
            sqlCommand.AppendFormat("T0.endDate AS EndDate,");
            sqlCommand.AppendFormat("T0.BeginTime AS StartTime,");
            sqlCommand.AppendFormat("T0.ENDTime AS EndTime,");
            sqlCommand.AppendFormat("T0.Notes AS Content,");
            // An unassigned employee or user comes back as -1 rather than NULL. The row loop later
            // treats -1 as "not set".
            sqlCommand.AppendFormat("ISNULL(T0.AttendEmpl,-1) AS Employee,");
            sqlCommand.AppendFormat("ISNULL(T0.AttendUser,-1) AS B1User,");
            sqlCommand.AppendFormat("T0.Reminder AS Reminder,");
            sqlCommand.AppendFormat("T0.RemType AS ReminderType,");
            sqlCommand.AppendFormat("T0.RemQty AS ReminderTime,");
            sqlCommand.AppendFormat("T0.prevActvty AS PreviousActivityNumber,");
            sqlCommand.AppendFormat("T0.RecurPat AS Recurring,");
            sqlCommand.AppendFormat("T0.Closed AS Closed,");
            sqlCommand.AppendFormat("T0.DocType AS LinkedDocType, ");
            sqlCommand.AppendFormat("T0.DocNum AS LinkedDocNum, ");
            sqlCommand.AppendFormat("T0.AtcEntry AS AttachmentEntry, ");
            sqlCommand.AppendFormat("T0.DocEntry AS LinkedDocEntry, ");
            sqlCommand.AppendFormat("T0.Location AS MeetingLocation, ");
            sqlCommand.AppendFormat("T0.AddrType AS AddressType,");
            sqlCommand.AppendFormat("T0.AddrName AS AddressName,");
            sqlCommand.AppendFormat("T0.street AS MeetingStreet, ");
            sqlCommand.AppendFormat("T0.city AS MeetingCity, ");
            sqlCommand.AppendFormat("T0.room AS MeetingRoom, ");
            sqlCommand.AppendFormat("T0.state AS MeetingState, ");
            sqlCommand.AppendFormat("T0.country AS MeetingCountry, ");
            sqlCommand.AppendFormat("T0.personal AS Personal, ");
            sqlCommand.AppendFormat("T0.inactive AS Inactive, ");
            sqlCommand.AppendFormat("T0.Priority AS Priority, ");
            sqlCommand.AppendFormat("T0.parentType, ");
            sqlCommand.AppendFormat("T0.parentId, ");
            sqlCommand.AppendFormat("T0.Tel, ");
            sqlCommand.AppendFormat("T1.CardName AS CardName, ");
            sqlCommand.AppendFormat("T2.Name AS ContactName");
            // The table name goes in as a format argument beside the database name, so the query
            // text reads [db].dbo.OCLG.
            sqlCommand.AppendFormat("FROM [{0}].dbo.{1} T0", database, "OCLG");
            sqlCommand.AppendFormat("LEFT JOIN [{0}].dbo.OCRD T1 ON T0.CardCode = T1.CardCode", database);
            sqlCommand.AppendFormat("LEFT JOIN [{0}].dbo.OCPR T2 ON T0.CntctCode = T2.CntctCode", database);
            // Only placeholders are concatenated into the SQL here. The actual codes travel as
            // parameters through AddParameter.
            sqlCommand.AppendFormat("WHERE T0.ClgCode IN (" + string.Join(",", activityCodeParameters) + ")");

            var sqlCommandText = new DataLayerCommand(sqlCommand.ToString());
            // Index i pairs each placeholder with the code at the same position, so the two lists
            // must stay the same length and order.
            for (var i = 0; i < relatedActivityCodes.Count; i++)
            {
                sqlCommandText.AddParameter(activityCodeParameters[i], relatedActivityCodes[i]);
            }

            using (var activityReader = _dataLayerInstance.GetRecords(sqlCommandText))
            {
                // The check covers the case where no requested code exists at all. The
                // ServerException carries the requested database name alongside the message.
                if (!activityReader.HasRows)
                {
                    throw new ServerException("Activities with numbers " + activityCodes + " was not found.",
                        "BOYX_02", request.DatabaseToWorkWith);
                }

                // Every row issues a UDF call, and also an attachment query when it has an
                // attachment entry, so the number of database calls grows with the number of
                // activities returned.
                foreach (var activityRow in activityReader.Rows)
                {
                    var activityCode = activityRow.GetValueAsInteger("ActivityCode");
                    var cardCode = activityRow.GetValueAsString("CardCode");
                    var contactCode = activityRow.GetValueAsInteger("ContactCode");
                    var contactName = activityRow.GetValueAsString("ContactName");
                    var contactDate = activityRow.GetValueAsDateTime("ContactDate");
                    var contactTime = activityRow.GetValueAsInteger("ContactTime");

                    // We will need to create A DateTime from what we know and B1Time will handle that
                    var contactDateTime = new B1Time(contactTime.ToString(System.Globalization.CultureInfo.InvariantCulture)).GetAsDateTime();
                    var action = activityRow.GetValueAsString("Activity");

                    var phone = activityRow.GetValueAsString("Tel");
                    // Call is both the starting value and the fallback. Any action letter other
                    // than C, M, T, E, P or N, compared case-insensitively, leaves the activity as
                    // a Call.
                    var activityType = ActivityTypes.Call;
                    switch (action.ToUpperInvariant())
                    {
                        case "C":
                            activityType = ActivityTypes.Call;
                            break;
                        case "M":
                            activityType = ActivityTypes.Meeting;
                            break;
                        case "T":
                            activityType = ActivityTypes.Task;
                            break;
                        case "E":
                            activityType = ActivityTypes.Email;
                            break;
                        case "P":
                            activityType = ActivityTypes.Personal;
                            break;
                        case "N":
                            activityType = ActivityTypes.Other;
                            break;
                    }

                    // Type and Subject are read as integers and passed through unchanged, with no
                    // lookup of their names.
                    var type = activityRow.GetValueAsInteger("Type");
                    var subject = activityRow.GetValueAsInteger("Subject");
                    var remarks = activityRow.GetValueAsString("Remarks");

                    // These guys need time the same way, so we create the rest of the ticks that B1 is missing.
                    var startDate1 = activityRow.GetValueAsDateTime("StartDate");
                    var endDate1 = activityRow.GetValueAsDateTime("EndDate");

                    var startTime = activityRow.GetValueAsInteger("StartTime");
                    var endTime = activityRow.GetValueAsInteger("EndTime");

                    // The integer start and end times are turned into strings using the invariant
                    // culture and handed to B1Time. The Ticks of the resulting DateTime are taken
                    // so they can be added onto the matching date column.
                    var startDate1Ticks = new B1Time(startTime.ToString(System.Globalization.CultureInfo.InvariantCulture)).GetAsDateTime().Ticks;
                    var endDate1Ticks = new B1Time(endTime.ToString(System.Globalization.CultureInfo.InvariantCulture)).GetAsDateTime().Ticks;

                    // AddTicks adds those ticks onto the date read from StartDate or EndDate.
                    var startDate = startDate1.AddTicks(startDate1Ticks);
                    var endDate = endDate1.AddTicks(endDate1Ticks);

                    var content = activityRow.GetValueAsString("Content");

                    var employee = activityRow.GetValueAsInteger("Employee");
                    // When both Employee and B1User are -1, the object is left as newly
                    // constructed, with no Id or UserType assigned here.
                    var selectedActivityEmployeeAndUser = new SelectedActivityUserTypeAndId();
                    if (employee != -1)
                    {
                        selectedActivityEmployeeAndUser.Id = employee;
                        selectedActivityEmployeeAndUser.UserType = UserType.BusinessPartnerAsContact;
                    }

                    // This check runs after the employee check and without an else. When a row has
                    // both an employee and a user, the user overwrites the employee, so UserType
                    // ends up as B1User.
                    var user = activityRow.GetValueAsInteger("B1User");
                    if (user != -1)
                    {
                        selectedActivityEmployeeAndUser.Id = user;
                        selectedActivityEmployeeAndUser.UserType = UserType.B1User;
                    }

                    // The reminder flag is true only for "Y" in any case. When it is false,
                    // reminderTime is set to -1 and the ReminderTime column is not read.
                    var reminder = activityRow.GetValueAsString("Reminder").ToUpperInvariant().Equals("Y");
                    var reminderTime = reminder ? activityRow.GetValueAsDouble("ReminderTime") : -1;

                    var previousActivityNumber = activityRow.GetValueAsInteger("PreviousActivityNumber");
                    var name = activityRow.GetValueAsString("CardName");

                    // As with the reminder, only "Y" in any case marks the activity closed. Every
                    // other value, including an empty one, leaves it open.
                    var closed = false;
                    if (activityRow.GetValueAsString("Closed").ToUpperInvariant().Equals("Y"))
                    {
                        closed = true;
                    }

                    var personal = activityRow.GetValueAsBoolean("Personal");
                    var inactive = activityRow.GetValueAsBoolean("Inactive");
                    var priority = activityRow.GetValueAsInteger("Priority");

                    var recurring = activityRow.GetValueAsString("Recurring");
                    // The recurrence pattern falls back to None for any letter other than D, W, M
                    // or A.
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

                    var attachmentEntry = activityRow.GetValueAsString("AttachmentEntry");
                    var attachments = new List<IAttachmentModel>();

                    // A null, empty or whitespace-only AttachmentEntry skips the attachment query,
                    // and the activity gets an empty list rather than null.
                    if (!string.IsNullOrWhiteSpace(attachmentEntry))
                    {
                        var attController = new AttachmentsController();
                        // A new AttachmentsController supplies the SQL for this entry in the
                        // request's database. The rows it returns are read by the column names
                        // used below.
                        var attachmentSql = attController.GetAttachmentSqlForDbAndTable(request.DatabaseToWorkWith, attachmentEntry, false, "T0");

                        using (var attReader = _dataLayerInstance.GetRecords(attachmentSql))
                        {
                            foreach (var attRow in attReader.Rows)
                            {
                                var fileExt = attRow.GetValueAsString("FileExt");
                                var fileName = attRow.GetValueAsString("FileName");

                                // FullFilename joins the name and extension with a dot. For
                                // example, "report" and "pdf" give "report.pdf". Each attachment
                                // also records the request's database name.
                                var item = new AttachmentModel
                                {
                                    AttachmentDate = attRow.GetValueAsDateTime("Date"),
                                    AttachmentPath = attRow.GetValueAsString("trgtPath"),
                                    FileExtension = fileExt,
                                    Filename = fileName,
                                    FullFilename = fileName + "." + fileExt,
                                    AbsEntry = attRow.GetValueAsInteger("AbsEntry"),
                                    Line = attRow.GetValueAsInteger("Line"),
                                    Database = request.DatabaseToWorkWith
                                };

                                attachments.Add(item);
                            }
                        }
                    }

                    var linkedDocTypeVal = activityRow.GetValueAsInteger("LinkedDocType");
                    // The raw DocType integer is cast straight to ObjectType without checking that
                    // it is a defined member.
                    var linkedDocType = (ObjectType) linkedDocTypeVal;

                    var linkedDocEntry = string.Empty;
                    var linkedDocNum = string.Empty;
                    
                    // The linked document number and entry are read only when the type is not
                    // None. Otherwise both stay as empty strings, never null.
                    if (linkedDocType != ObjectType.None)
                    {
                        linkedDocNum = activityRow.GetValueAsString("LinkedDocNum");
                        linkedDocEntry = activityRow.GetValueAsString("LinkedDocEntry");
                    }

                    var parentId = activityRow.GetValueAsInteger("parentId");
                    var parentType = activityRow.GetValueAsString("parentType");

                    // UDFs are fetched per activity, keyed by table OCLG, column ClgCode and the
                    // activity code as a string. Only the first entry of the returned Udfs
                    // dictionary is kept, and it is the default value when the dictionary is
                    // empty.
                    var udfs = _getUdfController.Get(header,
                        new UdfsRequestEx(request.DatabaseToWorkWith, "OCLG", activityCode.ToString(), "ClgCode")).Udfs.Values.FirstOrDefault();

                    // The constructor takes its arguments by position, so the order here must
                    // match ActivityTransportObject's parameter list exactly.
                    var activityToAdd = new ActivityTransportObject(request.DatabaseToWorkWith, activityCode, name, cardCode,
                        contactCode, contactName, activityType, type, subject, remarks, startDate, endDate, content, selectedActivityEmployeeAndUser,
                        reminder, reminderTime, closed, recurringType, previousActivityNumber, attachments, linkedDocType, linkedDocEntry, linkedDocNum,
                        udfs, personal, inactive, priority, contactDate, contactDateTime, parentType, parentId, phone);

                    // Needed for Meeting Business Objects
                    if (activityType == ActivityTypes.Meeting)
                    {
                        // An address type of "S" in any case gives ShipTo, and any other value
                        // gives BillTo. MeetingAddress is set only for Meeting activities.
                        var addressType = activityRow.GetValueAsString("AddressType").ToUpperInvariant() == "S" ? AddressType.ShipTo : AddressType.BillTo;

                        // Address is also filled by position. The three empty-string slots are
                        // always passed as empty, and the meeting room goes in the last slot.
                        activityToAdd.MeetingAddress = new Address(addressType,
                            activityRow.GetValueAsString("AddressName"),
                            activityRow.GetValueAsString("MeetingStreet"),
                            string.Empty,
                            activityRow.GetValueAsString("MeetingCity"),
                            activityRow.GetValueAsString("MeetingState"),
                            string.Empty,
                            activityRow.GetValueAsString("MeetingCountry"),
                            string.Empty,
                            activityRow.GetValueAsString("MeetingRoom")
                        );
                    }

                    activityOjectsToReturn.Add(activityToAdd);
                }
            }

            // The response is tagged with the unescaped database name from the request.
            return new ExistingActivityResponse(request.DatabaseToWorkWith, activityOjectsToReturn);
        }

        /// <summary>
        /// Doubles each "]" so the value can sit inside [ ] in T-SQL without ending the bracket
        /// early. For example, "a]b" becomes "a]]b". A null input returns null.
        /// </summary>
        private static string EscapeIdentifier(string value)
        {
            return value?.Replace("]", "]]");
        }
    }
}
