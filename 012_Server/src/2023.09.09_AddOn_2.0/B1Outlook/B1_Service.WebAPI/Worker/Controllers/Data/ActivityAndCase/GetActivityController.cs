/*
 * Loads one activity row by its number from a named database and turns it into a transport object
 * wrapped in a response. Get builds a SELECT over the activity table, left-joined to the business
 * partner and contact tables, runs it with the key as a bound parameter, and throws when no row
 * comes back. Coded columns are mapped to enums, dates are combined with stored time values, and
 * reminder quantities are converted to seconds. Linked attachments and user-defined fields come
 * from two further lookups through the same data layer instance, and meeting activities also get
 * an address built from the location columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Elderix.Utilities;
using SBO.DataAccess;
using ServerComponent.Shared.Model;
using ServerComponent.Worker.Model;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using SBO;


namespace ServerComponent.Worker.Control
{
    /// <summary>
    /// Serves the data-get contract for a single existing activity; the response carries a list so
    /// it matches the shape of other get controllers, but this controller puts at most one item in
    /// it.
    /// </summary>
    public class GetActivityController : IDataGetController<ExistingActivityRequest, ExistingActivityResponse>
    {
        /// <summary>
        /// All three collaborators share the one data layer instance given to the constructor, so
        /// the main query, the attachment query and the UDF lookup all run against the same
        /// connection source.
        /// </summary>
        private readonly IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;
        private readonly GetUdfController _getUdfController;

        public GetActivityController(IDataLayerInstance dataLayerInstance)
        {
            _dataLayerInstance = dataLayerInstance;
            _sqlHelper = new SqlHelper(dataLayerInstance);
            _getUdfController = new GetUdfController(_dataLayerInstance);
        }

        public ExistingActivityResponse Get(HeaderPacket header, ExistingActivityRequest request)
        {
            List<IActivityTransportObject> activityTransportObjects = new List<IActivityTransportObject>();

            // The database name cannot be bound as a parameter, so it is formatted into the FROM
            // and JOIN clauses inside square brackets; doubling every ']' keeps a ']' in the name
            // from ending the bracketed identifier early. A null name becomes an empty string
            // rather than throwing here.
            string database = (request.DatabaseToWorkWith ?? string.Empty).Replace("]", "]]");

            var sqlBuilder = _sqlHelper.InitializeSqlBuilder();

            // Each column gets an alias, and the reads below look values up by these alias names,
            // so renaming an alias here means changing the matching GetValueAs call.
            sqlBuilder.AppendFormat("SELECT T0.ClgCode AS ActivityCode, ");
            sqlBuilder.AppendFormat("T0.CardCode AS CardCode, ");
            sqlBuilder.AppendFormat("T0.CntctCode AS ContactCode, ");
            sqlBuilder.AppendFormat("T0.CntctDate AS ContactDate, ");
            sqlBuilder.AppendFormat("T0.CntctTime AS ContactTime, ");
            sqlBuilder.AppendFormat("T0.Action AS Activity,");
            sqlBuilder.AppendFormat("T0.CntctType AS Type, ");
            sqlBuilder.AppendFormat("T0.CntctSbjct AS Subject, ");
            sqlBuilder.AppendFormat("T0.Details AS Remarks,");
            sqlBuilder.AppendFormat("T0.Recontact AS StartDate, ");
            sqlBuilder.AppendFormat("T0.endDate AS EndDate,");
            sqlBuilder.AppendFormat("T0.BeginTime AS StartTime,");
            sqlBuilder.AppendFormat("T0.ENDTime AS EndTime,");
            sqlBuilder.AppendFormat("T0.Notes AS Content,");
            // ISNULL turns a missing employee or user into -1, which the code further down treats
            // as "not assigned".
            sqlBuilder.AppendFormat("ISNULL(T0.AttendEmpl,-1) AS Employee,");
            sqlBuilder.AppendFormat("ISNULL(T0.AttendUser,-1) AS B1User,");
            sqlBuilder.AppendFormat("T0.Reminder AS Reminder,");
            sqlBuilder.AppendFormat("T0.RemType AS ReminderType,");
            sqlBuilder.AppendFormat("T0.RemQty AS ReminderTime,");
            sqlBuilder.AppendFormat("T0.prevActvty AS PreviousActivityNumber,");
            sqlBuilder.AppendFormat("T0.RecurPat AS Recurring,");
            sqlBuilder.AppendFormat("T0.Closed AS Closed,");
            sqlBuilder.AppendFormat("T0.DocType AS LinkedDocType, ");
            sqlBuilder.AppendFormat("T0.DocNum AS LinkedDocNum, ");
            sqlBuilder.AppendFormat("T0.AtcEntry AS AttachmentEntry, ");
            sqlBuilder.AppendFormat("T0.DocEntry AS LinkedDocEntry, ");
            sqlBuilder.AppendFormat("T0.Location AS MeetingLocation, ");
            sqlBuilder.AppendFormat("T0.AddrType AS AddressType,");
            sqlBuilder.AppendFormat("T0.AddrName AS AddressName,");
            sqlBuilder.AppendFormat("T0.street AS MeetingStreet, ");
            sqlBuilder.AppendFormat("T0.city AS MeetingCity, ");
            sqlBuilder.AppendFormat("T0.room AS MeetingRoom, ");
            sqlBuilder.AppendFormat("T0.state AS MeetingState, ");
            sqlBuilder.AppendFormat("T0.country AS MeetingCountry, ");
            sqlBuilder.AppendFormat("T0.personal AS Personal, ");
            sqlBuilder.AppendFormat("T0.inactive AS Inactive, ");
            sqlBuilder.AppendFormat("T0.Priority AS Priority, ");
            sqlBuilder.AppendFormat("T0.parentType, ");
            sqlBuilder.AppendFormat("T0.parentId, ");
            sqlBuilder.AppendFormat("T0.Tel, ");
            sqlBuilder.AppendFormat("T1.CardName AS CardName, ");
            sqlBuilder.AppendFormat("T2.Name AS ContactName");

            sqlBuilder.AppendFormat("FROM [{0}].dbo.{1} T0", database, "OCLG");
            // LEFT JOINs keep the activity even when it has no business partner or contact;
            // CardName and ContactName then come back empty or null instead of the row
            // disappearing.
            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OCRD T1 ON T0.CardCode = T1.CardCode", database);
            sqlBuilder.AppendFormat("LEFT JOIN [{0}].dbo.OCPR T2 ON T0.CntctCode = T2.CntctCode",
                database);

            // The activity number is bound through the @Number parameter added below, not
            // formatted into the text.
            sqlBuilder.AppendFormat("WHERE T0.ClgCode = @Number");

            DataLayerCommand dataLayerCommand = new DataLayerCommand(sqlBuilder.ToString());

            dataLayerCommand.AddParameter("@Number", request.PrimaryKey);

            using (IDataLayerRecord dataLayerRecord = _dataLayerInstance.GetRecord(dataLayerCommand))
            {
                // A missing row is reported as an exception, not as an empty response, so callers
                // never receive an empty activity list from this method.
                if (!dataLayerRecord.HasRow)
                {
                    throw new ServerException(
                        $"Activity with number {request.PrimaryKey} was not found.",
                        "BOYX_02",
                        request.DatabaseToWorkWith);
                }

                int activityCode = dataLayerRecord.GetValueAsInteger("ActivityCode");
                string cardCode = dataLayerRecord.GetValueAsString("CardCode");
                int contactCode = dataLayerRecord.GetValueAsInteger("ContactCode");
                string contactName = dataLayerRecord.GetValueAsString("ContactName");
                DateTime contactDate = dataLayerRecord.GetValueAsDateTime("ContactDate");
                // The contact time is stored as an integer; it is turned into a culture-invariant
                // string so B1Time can parse it into a DateTime.
                int contactTimeB1 = dataLayerRecord.GetValueAsInteger("ContactTime");
                DateTime contactTime =
                    new B1Time(contactTimeB1.ToString(CultureInfo.InvariantCulture)).GetAsDateTime();
                string activity = dataLayerRecord.GetValueAsString("Activity");
                string phone = dataLayerRecord.GetValueAsString("Tel");

                // Call is the fallback, so any code other than the six listed (including an empty
                // string) is reported as a call.
                ActivityTypes activityTypes = ActivityTypes.Call;
                switch (activity.ToUpperInvariant())
                {
                    case "C":
                        activityTypes = ActivityTypes.Call;
                        break;
                    case "M":
                        activityTypes = ActivityTypes.Meeting;
                        break;
                    case "T":
                        activityTypes = ActivityTypes.Task;
                        break;
                    case "E":
                        activityTypes = ActivityTypes.Email;
                        break;
                    case "P":
                        activityTypes = ActivityTypes.Campaign;
                        break;
                    case "N":
                        activityTypes = ActivityTypes.Other;
                        break;
                }

                int contactType = dataLayerRecord.GetValueAsInteger("Type");
                int subject = dataLayerRecord.GetValueAsInteger("Subject");
                string remarks = dataLayerRecord.GetValueAsString("Remarks");
                DateTime startDateB1 = dataLayerRecord.GetValueAsDateTime("StartDate");
                DateTime endDateB1 = dataLayerRecord.GetValueAsDateTime("EndDate");

                int startTimeIntB1 = dataLayerRecord.GetValueAsInteger("StartTime");
                int endTimeIntB1 = dataLayerRecord.GetValueAsInteger("EndTime");

                // Only the Ticks of each parsed time are kept; the next two lines add them to the
                // stored start and end dates to form one DateTime each.
                long startTimeTicksB1 =
                    new B1Time(startTimeIntB1.ToString(CultureInfo.InvariantCulture)).GetAsDateTime().Ticks;
                long endTimeTicksB1 =
                    new B1Time(endTimeIntB1.ToString(CultureInfo.InvariantCulture)).GetAsDateTime().Ticks;

                DateTime startDateWithTimes = startDateB1.AddTicks(startTimeTicksB1);
                DateTime endDateWithTimes = endDateB1.AddTicks(endTimeTicksB1);

                string content = dataLayerRecord.GetValueAsString("Content");

                int employee = dataLayerRecord.GetValueAsInteger("Employee");

                // When both an employee and a user are present, the user block runs second and
                // overwrites the employee, so the user wins. When both are -1, the object keeps
                // its default Id and UserType.
                SelectedActivityUserTypeAndId selectedActivityUserTypeAndId = new SelectedActivityUserTypeAndId();

                if (employee != -1)
                {
                    selectedActivityUserTypeAndId.Id = employee;
                    selectedActivityUserTypeAndId.UserType = UserType.Employee;
                }

                int b1User = dataLayerRecord.GetValueAsInteger("B1User");

                if (b1User != -1)
                {
                    selectedActivityUserTypeAndId.Id = b1User;
                    selectedActivityUserTypeAndId.UserType = UserType.User;
                }

                // Only "Y" (any case) counts as a reminder; any other value, including empty,
                // means no reminder.
                bool hasReminder = dataLayerRecord.GetValueAsString("Reminder").ToUpperInvariant().Equals("Y");

                string reminderType = dataLayerRecord.GetValueAsString("ReminderType");
                // Without a reminder the time is set to -1, which also skips the unit conversion
                // below and is passed on as-is.
                double reminderTime = hasReminder ? dataLayerRecord.GetValueAsDouble("ReminderTime") : -1.0;

                // Converts the stored quantity to seconds by unit: 15 with "M" becomes 900, 2 with
                // "H" becomes 7200, 1 with "D" becomes 86400. An unrecognised unit leaves the raw
                // quantity unconverted.
                if (reminderTime > -1.0)
                {
                    switch (reminderType)
                    {
                        case "M":
                            reminderTime = TimeSpan.FromMinutes(reminderTime).TotalSeconds;
                            break;
                        case "H":
                            reminderTime = TimeSpan.FromHours(reminderTime).TotalSeconds;
                            break;
                        case "D":
                            reminderTime = TimeSpan.FromDays(reminderTime).TotalSeconds;
                            break;
                    }
                }

                int previousActivityNumber = dataLayerRecord.GetValueAsInteger("PreviousActivityNumber");

                string cardName = dataLayerRecord.GetValueAsString("CardName");

                // Closed is true only for "Y" in any case; every other value leaves it false.
                bool closed = false;

                if (dataLayerRecord.GetValueAsString("Closed").ToUpperInvariant().Equals("Y"))
                    closed = true;

                // The priority column is read into remarksTypeId and passed to the transport
                // object under that name.
                bool personal = dataLayerRecord.GetValueAsBoolean("Personal");
                bool inactive = dataLayerRecord.GetValueAsBoolean("Inactive");
                int remarksTypeId = dataLayerRecord.GetValueAsInteger("Priority");

                String recurring = dataLayerRecord.GetValueAsString("Recurring");

                // None is the fallback, so an unknown recurrence code is treated the same as "N".
                // "A" is the code mapped to Yearly.
                RecurrenceType recurrenceType = RecurrenceType.None;

                switch (recurring.ToUpperInvariant())
                {
                    case "N":
                        recurrenceType = RecurrenceType.None;
                        break;
                    case "D":
                        recurrenceType = RecurrenceType.Daily;
                        break;
                    case "W":
                        recurrenceType = RecurrenceType.Weekly;
                        break;
                    case "M":
                        recurrenceType = RecurrenceType.Monthly;
                        break;
                    case "A":
                        recurrenceType = RecurrenceType.Yearly;
                        break;
                }

                string attachmentEntry = dataLayerRecord.GetValueAsString("AttachmentEntry");

                List<IAttachmentModel> attachmentsModel = new List<IAttachmentModel>();

                //If attachment entry exists, return a list of IAttachmentModels for it
                if (!string.IsNullOrWhiteSpace(attachmentEntry))
                {
                    // A separate SQL statement is built for this attachment entry and run as a
                    // second query; each returned row becomes one attachment model.
                    AttachmentsController attachmentsController = new AttachmentsController();

                    string attachmentsSql = attachmentsController.GetAttachmentSqlForDbAndTable(
                        request.DatabaseToWorkWith, attachmentEntry, false, "T0");

                    using (IDataLayerReader attachmentRecords = _dataLayerInstance.GetRecords(attachmentsSql))
                    {
                        foreach (IDataLayerReaderRow attachmentRow in attachmentRecords.Rows)
                        {
                            //Add it
                            string fileExt = attachmentRow.GetValueAsString("FileExt");
                            string fileName = attachmentRow.GetValueAsString("FileName");

                            AttachmentModel attachmentModel = new AttachmentModel
                            {
                                AttachmentDate = attachmentRow.GetValueAsDateTime("Date"),
                                AttachmentPath = attachmentRow.GetValueAsString("trgtPath"),
                                FileExtension = fileExt,
                                Filename = fileName,
                                FullFilename = fileName + "." + fileExt,
                                AbsEntry = attachmentRow.GetValueAsInteger("AbsEntry"),
                                Line = attachmentRow.GetValueAsInteger("Line"),
                                Database = request.DatabaseToWorkWith
                            };

                            attachmentsModel.Add(attachmentModel);
                        }
                    }
                }

                // The stored document type is cast straight to ObjectType, so any integer is
                // accepted, including values with no named member.
                ObjectType objectType = (ObjectType) dataLayerRecord.GetValueAsInteger("LinkedDocType");

                string linkedDocNum = string.Empty;
                string linkedDocEntry = string.Empty;

                // Document number and entry are read only when a linked type is set; otherwise
                // both stay empty strings.
                if (objectType != ObjectType.None)
                {
                    linkedDocNum = dataLayerRecord.GetValueAsString("LinkedDocNum");
                    linkedDocEntry = dataLayerRecord.GetValueAsString("LinkedDocEntry");
                }
                
                int parentId = dataLayerRecord.GetValueAsInteger("parentId");
                string parentType = dataLayerRecord.GetValueAsString("parentType");

                // UDFs are looked up on the activity table by ClgCode using the requested key as a
                // string; only the first collection in the result is used, and it is null when the
                // result holds none.
                List<IUdfEx> udfs = _getUdfController.Get(header, new UdfsRequestEx(request.DatabaseToWorkWith,
                    "OCLG",
                    request.PrimaryKey.ToString(), "ClgCode", null)).Udfs.Values.FirstOrDefault();

                // The argument order must match the ActivityTransportObject constructor exactly,
                // since several neighbouring parameters share a type and a swap would still
                // compile.
                ActivityTransportObject activityTransportObject = new ActivityTransportObject(
                    request.DatabaseToWorkWith,
                    activityCode,
                    cardName,
                    cardCode,
                    contactCode,
                    contactName,
                    activityTypes,
                    contactType,
                    subject,
                    remarks,
                    startDateWithTimes,
                    endDateWithTimes,
                    content,
                    selectedActivityUserTypeAndId,
                    hasReminder,
                    reminderTime,
                    closed,
                    recurrenceType,
                    previousActivityNumber,
                    attachmentsModel,
                    objectType,
                    linkedDocEntry,
                    linkedDocNum,
                    udfs,
                    personal,
                    inactive,
                    remarksTypeId,
                    contactDate,
                    contactTime,
                    parentType,
                    parentId,
                    phone);

                // Only meetings get an address; other types leave MeetingAddress unset even when
                // the location columns hold data.
                if (activityTypes == ActivityTypes.Meeting)
                {
                    // "S" in any case selects ShipTo; every other value, including empty, falls
                    // back to BillTo.
                    AddressType meetingAddressType =
                        dataLayerRecord.GetValueAsString("AddressType").ToUpperInvariant() == "S"
                            ? AddressType.ShipTo
                            : AddressType.BillTo;

                    activityTransportObject.MeetingAddress = new Common.Model.Address(
                        meetingAddressType,
                        dataLayerRecord.GetValueAsString("AddressName"),
                        dataLayerRecord.GetValueAsString("MeetingStreet"), "",
                        dataLayerRecord.GetValueAsString("MeetingCity"),
                        dataLayerRecord.GetValueAsString("MeetingState"),
                        "", dataLayerRecord.GetValueAsString("MeetingCountry"),
                        "", dataLayerRecord.GetValueAsString("MeetingRoom"));
                }

                activityTransportObjects.Add(activityTransportObject);
            }

            // The response echoes the requested database name and holds the single activity built
            // above.
            return new ExistingActivityResponse(request.DatabaseToWorkWith, activityTransportObjects);
        }
    }
}
