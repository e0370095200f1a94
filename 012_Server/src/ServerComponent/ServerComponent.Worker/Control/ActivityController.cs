/*
 * Reads business-partner activities from the OCLG table of a named database and turns them into
 * open-item lists, calendar entries and single-activity detail objects; adds and updates are
 * passed on to the DI API worker. Each read method builds SQL text with SqlBuilder, puts the
 * bracket-escaped database name into the text, binds user ids, dates and keys as parameters, and
 * maps each row's single-letter codes onto enums. Get also pulls UDF columns through UdfController
 * and attachment rows through AttachmentsController. Add and Update first queue new attachments on
 * the instance's AttachmentsTimer, then resolve connection information and call the worker.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Elderix.Utilities;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using Microsoft.Practices.ServiceLocation;
using SBO.DataAccess;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Model;
using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Control
{
    /// <summary>
    /// Serves the detail read through the get-controller interface and the add and update writes
    /// through the legacy add/update interface; the calendar and open-list queries are extra entry
    /// points on the same instance.
    /// </summary>
    public class ActivityController : IDataLegacyAddUpdateController<ExistingActivityRequest, ExistingActivityResponse>, IDataGetController<ExistingActivityRequest, ExistingActivityResponse>
    {
        /// <summary>
        /// Data access for GetActivitiesForCalendar, Get and the attachment lookup inside Get;
        /// GetMyOpenActivities does not use it and resolves its own data layer from the API key.
        /// </summary>
        private readonly IDataLayerInstance _dataLayerInstance;

        /// <summary>
        /// Built over the same data layer as the field above; its InitializeSqlBuilder supplies the
        /// starting builder for the calendar and detail queries, while GetMyOpenActivities starts
        /// from a bare SqlBuilder and writes its own isolation-level prefix.
        /// </summary>
        private readonly SqlHelper _sqlHelper;

        /// <summary>
        /// Receives attachment files queued by HandleAttachmentUploads, which then starts it; it is
        /// taken from the constructor argument or, when that is null, from the service locator.
        /// </summary>
        private readonly AttachmentsTimer _timer;

        /// <summary>
        /// Supplies Get with the UDF column fragment for OCLG and fills the dictionary of UDF
        /// definitions that Get later reads back per row.
        /// </summary>
        private readonly UdfController _udfController;

        /// <summary>
        /// Only the data layer is required; passing a timer skips the service-locator lookup, and
        /// omitting it (null) makes the constructor resolve one.
        /// </summary>
        public ActivityController(IDataLayerInstance dataLayerInstance, AttachmentsTimer timer = null)
        {
            _dataLayerInstance = dataLayerInstance;
            _timer = timer;
            _sqlHelper = new SqlHelper(dataLayerInstance);
            // The locator is consulted only here, so an explicitly supplied timer is kept as
            // given.
            if (timer == null)
            {
                _timer = ServiceLocator.Current.GetInstance<AttachmentsTimer>();
            }
            _udfController = new UdfController(dataLayerInstance);
        }

        /// <summary>
        /// Escapes a database name for use inside square brackets by doubling each closing bracket,
        /// so "Sales]Db" becomes "Sales]]Db" and the bracketed identifier still ends at the
        /// intended bracket; callers add the surrounding [ and ] themselves. A null name comes back
        /// as null through the null-conditional operator, and the brackets then enclose nothing.
        /// </summary>
        private static string QuoteDatabaseName(string database)
        {
            return database?.Replace("]", "]]");
        }

        /// <summary>
        /// Lists activities whose Closed flag is not 'Y' and that are assigned to the caller's
        /// employee id or user id, marks on each result which of the caller's ids matched, and
        /// returns them sorted by activity number. Business partner, user, employee, type and
        /// subject data come from left joins, so an activity is kept even when those lookups find
        /// no row.
        /// </summary>
        internal List<MyOpenObject> GetMyOpenActivities(string apikey, string database, UserIdentificationObject userIdentificationObject)
        {
            var activityCollection = new List<MyOpenObject>();

            // The factory type tied to the API key decides whether the query may start with a
            // T-SQL isolation statement.
            var dbFactoryType = DatabaseFactoryController.GetFactoryType(apikey);
            var quotedDatabase = QuoteDatabaseName(database);

            var myOpenActivitiesQuery = new SqlBuilder();
            // For non-Hana databases the batch first switches to READ UNCOMMITTED, so the select
            // reads without waiting on row locks and may see uncommitted changes; for Hana the
            // text starts directly at SELECT.
            if (dbFactoryType != FactoryType.Hana)
            {
                myOpenActivitiesQuery.AppendFormat("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED");
            }
            myOpenActivitiesQuery.AppendFormat("SELECT T0.CardCode AS CardCode,");
            myOpenActivitiesQuery.AppendFormat("T5.CardName AS CardName,");
            // A constant literal column, so every row carries the same value, which the loop below
            // casts to ObjectType.
            myOpenActivitiesQuery.AppendFormat("33 AS ObjType, ");
            myOpenActivitiesQuery.AppendFormat("T0.ClgCode AS PrimaryKey,");
            myOpenActivitiesQuery.AppendFormat("T0.ClgCode AS Number, ");
            myOpenActivitiesQuery.AppendFormat("T0.Recontact AS Date, ");
            myOpenActivitiesQuery.AppendFormat("T0.endDate AS DueDate, ");
            myOpenActivitiesQuery.AppendFormat("NULL AS Amount, ");
            myOpenActivitiesQuery.AppendFormat("NULL AS Currency, ");
            myOpenActivitiesQuery.AppendFormat("T0.Details AS Description,");
            // Responsible shows the assigned employee's first and last name when no user is
            // assigned, and the assigned user's name otherwise.
            myOpenActivitiesQuery.AppendFormat("CASE WHEN T0.AttendUser IS NULL");
            myOpenActivitiesQuery.AppendFormat("THEN T2.firstName+' '+T2.lastName");
            myOpenActivitiesQuery.AppendFormat("ELSE T1.U_NAME END AS Responsible,");
            myOpenActivitiesQuery.AppendFormat("ISNULL(T0.Action,''),");
            myOpenActivitiesQuery.AppendFormat("ISNULL(T3.Name,''),");
            myOpenActivitiesQuery.AppendFormat("ISNULL(T4.Name,'') AS Status,");
            // ISNULL turns a missing sales person, employee or user into -1 so the integer readers
            // below always get a number; such a row then matches a caller id only if that id is
            // itself -1.
            myOpenActivitiesQuery.AppendFormat("ISNULL(T0.SlpCode,-1) AS SalesPersonID, ");
            myOpenActivitiesQuery.AppendFormat("ISNULL(T0.AttendEmpl,-1) AS AssignedToEmployeeId,");
            myOpenActivitiesQuery.AppendFormat("ISNULL(T0.AttendUser,-1) AS AssignedToUserId, ");
            myOpenActivitiesQuery.AppendFormat("T0.UserSign AS UserId");
            // Only the escaped database name is written into the SQL text; the ids the filter
            // depends on are bound as parameters further down.
            myOpenActivitiesQuery.AppendFormat("FROM [{0}].dbo.OCLG T0 ", quotedDatabase);
            myOpenActivitiesQuery.AppendFormat("LEFT JOIN [{0}].dbo.OUSR T1 ON T0.AttendUser = T1.INTERNAL_K ", quotedDatabase);
            myOpenActivitiesQuery.AppendFormat("LEFT JOIN [{0}].dbo.OHEM T2 ON T0.AttendEmpl = T2.empID ", quotedDatabase);
            myOpenActivitiesQuery.AppendFormat("LEFT JOIN [{0}].dbo.OCLT T3 ON T0.CntctType = T3.Code ", quotedDatabase);
            myOpenActivitiesQuery.AppendFormat("LEFT JOIN [{0}].dbo.OCLS T4 ON T0.CntctSbjct = T4.Code", quotedDatabase);
            myOpenActivitiesQuery.AppendFormat("LEFT JOIN [{0}].dbo.OCRD T5 ON T0.CardCode = T5.CardCode  ", quotedDatabase);
            // Under SQL comparison rules a NULL Closed value is not unequal to 'Y', so such rows
            // are not returned either.
            myOpenActivitiesQuery.AppendFormat("WHERE T0.Closed <> 'Y'");
            myOpenActivitiesQuery.AppendFormat("AND (");
            myOpenActivitiesQuery.AppendFormat("T0.AttendEmpl = @OwnerId");
            myOpenActivitiesQuery.AppendFormat("OR T0.AttendUser = @UserId)");

            // The command runs on the data layer resolved for this API key, not on the instance
            // given to the constructor.
            IDataLayerInstance dataLayerInstance = DatabaseFactoryController.GetDataLayer(apikey);

            var dataLayerCommand = new DataLayerCommand(myOpenActivitiesQuery.ToString());

            // The sales person id is kept so each row's SalesPersonID column can be compared with
            // it in the loop.
            var salesPersonIdToCheck = userIdentificationObject.SalesPersonId;
            dataLayerCommand.AddParameter("@SalesPersonId", salesPersonIdToCheck);

            var employeeIdToCheck = userIdentificationObject.EmployeeId;
            dataLayerCommand.AddParameter("@OwnerId", employeeIdToCheck);

            var userIdToCheck = userIdentificationObject.UserId;
            dataLayerCommand.AddParameter("@UserId", userIdToCheck);

            // The using block disposes the reader once every row has been turned into a
            // MyOpenObject.
            using (IDataLayerReader dataLayerReader = dataLayerInstance.GetRecords(dataLayerCommand))
            {
                foreach (IDataLayerReaderRow dataRow in dataLayerReader.Rows)
                {
                    var objType = (ObjectType)dataRow.GetValueAsInteger("ObjType");
                    var primaryKey = dataRow.GetValueAsInteger("PrimaryKey");
                    var number = dataRow.GetValueAsInteger("Number");
                    var date = dataRow.GetValueAsDateTime("Date");
                    var dueDate = dataRow.GetValueAsDateTime("DueDate");
                    var amount = dataRow.GetValueAsDouble("Amount");
                    var currency = dataRow.GetValueAsString("Currency");
                    var description = dataRow.GetValueAsString("Description");
                    var responsible = dataRow.GetValueAsString("Responsible");
                    var status = dataRow.GetValueAsString("Status");
                    var customerOrVendorCode = dataRow.GetValueAsString("CardCode");
                    var customerOrVendorName = dataRow.GetValueAsString("CardName");

                    // The three flags are computed independently for each row: the sales flag when
                    // SlpCode equals the caller's sales person id, the employee flag when
                    // AttendEmpl equals the caller's employee id, and the user flag when the
                    // caller either created the row (UserSign) or is its assigned user. With
                    // caller user id 5, a row created by 5 and assigned to 7 gets the user flag.
                    var responsibleIsSalesEmployee = false;
                    if (dataRow.GetValueAsInteger("SalesPersonID") == salesPersonIdToCheck)
                    {
                        responsibleIsSalesEmployee = true;
                    }
                    var responsibleForActivityIsEmployee = false;
                    if (dataRow.GetValueAsInteger("AssignedToEmployeeId") == employeeIdToCheck)
                    {
                        responsibleForActivityIsEmployee = true;
                    }
                    var responsibleForActivityIsUser = false;
                    var createdByUser = dataRow.GetValueAsInteger("UserId");
                    var assignedToUserId = dataRow.GetValueAsInteger("AssignedToUserId");
                    if (userIdToCheck == createdByUser || userIdToCheck == assignedToUserId)
                    {
                        responsibleForActivityIsUser = true;
                    }

                    activityCollection.Add(new MyOpenObject(objType, primaryKey, number, date, dueDate, amount, currency, description, responsible, status, customerOrVendorCode, customerOrVendorName, responsibleIsSalesEmployee, responsibleForActivityIsEmployee, responsibleForActivityIsUser));
                }
            }
            // Sorting by PrimaryKey, which holds ClgCode, gives ascending activity numbers
            // whatever order the database returned.
            return activityCollection.OrderBy(x => x.PrimaryKey).ToList();
        }

        /// <summary>
        /// Returns the activities of the caller's employee or user whose start date falls between
        /// the dates of startingTime and endingTime, restricted to the action types flagged in
        /// activityTypesToGet. Each row becomes a CalendarItem with start and end combined from
        /// date and time columns, a reminder lead time in minutes and a recurrence pattern rebuilt
        /// from the recurrence columns.
        /// </summary>
        public List<CalendarItem> GetActivitiesForCalendar(string database, UserIdentificationObject userIdentificationObject, DateTime startingTime, DateTime endingTime, ActivityTypes activityTypesToGet)
        {
            var activities = new List<CalendarItem>();
            var sqlBuilder  = new SqlBuilder();
            var quotedDatabase = QuoteDatabaseName(database);

            // Builds an extra filter on T0.Action, one OR term per flagged type. With Call and
            // Meeting flagged the text reads "AND (T0.Action = 'C' OR T0.Action = 'M' OR (1=2))".
            sqlBuilder.AppendFormat("AND (");
            if (activityTypesToGet.HasFlag(ActivityTypes.Call))
            {
                sqlBuilder.AppendFormat("T0.Action = 'C' OR ");
            }
            if (activityTypesToGet.HasFlag(ActivityTypes.Meeting))
            {
                sqlBuilder.AppendFormat("T0.Action = 'M' OR ");
            }
            if (activityTypesToGet.HasFlag(ActivityTypes.Task))
            {
                sqlBuilder.AppendFormat("T0.Action = 'T' OR ");
            }
            if (activityTypesToGet.HasFlag(ActivityTypes.Email))
            {
                sqlBuilder.AppendFormat("T0.Action = 'E' OR ");
            }
            if (activityTypesToGet.HasFlag(ActivityTypes.Personal))
            {
                sqlBuilder.AppendFormat("T0.Action = 'P' OR ");
            }
            if (activityTypesToGet.HasFlag(ActivityTypes.Note))
            {
                sqlBuilder.AppendFormat("T0.Action = 'N' OR ");
            }
            // The always-false (1=2) closes the chain after the trailing OR, so with no type
            // flagged the filter becomes "AND ((1=2))" and the query returns no rows.
            sqlBuilder.AppendFormat("(1=2))");


            // The main query starts from the SqlHelper's builder and has the type filter appended
            // as its last part.
            SqlBuilder queryBuilder = _sqlHelper.InitializeSqlBuilder();
            queryBuilder.AppendFormat("SELECT T0.ClgCode AS ActivityCode,");
            queryBuilder.AppendFormat("T0.CardCode AS CardCode, ");
            queryBuilder.AppendFormat("T0.Action AS Activity,");
            queryBuilder.AppendFormat("T0.Details AS Remarks,");
            queryBuilder.AppendFormat("T0.Recontact AS StartDate,");
            queryBuilder.AppendFormat("T0.endDate AS EndDate,");
            queryBuilder.AppendFormat("T0.BeginTime AS StartTime,");
            queryBuilder.AppendFormat("T0.ENDTime AS EndTime,");
            queryBuilder.AppendFormat("T0.Notes AS Content,");
            queryBuilder.AppendFormat("ISNULL(T0.AttendEmpl,-1) AS Employee,");
            queryBuilder.AppendFormat("ISNULL(T0.AttendUser,-1) AS B1User,");
            queryBuilder.AppendFormat("T0.Reminder AS Reminder,");
            queryBuilder.AppendFormat("T0.RemType AS ReminderType,");
            queryBuilder.AppendFormat("T0.RemQty AS ReminderTime,");
            queryBuilder.AppendFormat("T0.RecurPat AS Recurring,");
            queryBuilder.AppendFormat("T0.Interval AS RecurringInterval,");
            queryBuilder.AppendFormat("T0.SubOption AS RecurringSubOption,");
            queryBuilder.AppendFormat("T0.EndType AS RecurringEndType,");
            queryBuilder.AppendFormat("T0.SeStartDat AS RecurringStartDate,");
            queryBuilder.AppendFormat("T0.SeEndDat AS RecurringEndDate,");
            queryBuilder.AppendFormat("T0.MaxOccur AS RecurringOccurences,");
            queryBuilder.AppendFormat("T0.Monday AS RecurringMonday,");
            queryBuilder.AppendFormat("T0.Tuesday AS RecurringTuesday,");
            queryBuilder.AppendFormat("T0.Wednesday AS RecurringWednesday,");
            queryBuilder.AppendFormat("T0.Thursday AS RecurringThursday,");
            queryBuilder.AppendFormat("T0.Friday AS RecurringFriday,");
            queryBuilder.AppendFormat("T0.Saturday AS RecurringSaturday,");
            queryBuilder.AppendFormat("T0.Sunday AS RecurringSunday,");
            queryBuilder.AppendFormat("T0.DayInMonth AS RecurringDayInMonth,");
            queryBuilder.AppendFormat("T0.Week AS RecurringWeek,");
            queryBuilder.AppendFormat("T0.DayOfWeek AS RecurringDayOfWeek,");
            queryBuilder.AppendFormat("T0.Month AS RecurringMonth,");
            queryBuilder.AppendFormat("T0.Closed AS Closed,");
            queryBuilder.AppendFormat("T0.personal AS Private,");
            queryBuilder.AppendFormat("T0.Priority AS Priority,");
            queryBuilder.AppendFormat("T0.U_BOY_LASTUPDATE AS LastUpdated");
            queryBuilder.AppendFormat("FROM [{0}].dbo.OCLG T0", quotedDatabase);
            // An inner join, so only activities whose CardCode has a matching business-partner row
            // are returned, unlike the left join in GetMyOpenActivities.
            queryBuilder.AppendFormat("JOIN [{0}].dbo.OCRD T1 ON T0.CardCode = T1.CardCode", quotedDatabase);
            // Both range ends are inclusive and the parameters below are bound as dates only, so
            // an activity starting on the end day is included whatever clock time endingTime
            // carries.
            queryBuilder.AppendFormat("WHERE (T0.Recontact >= @BeginningDate");
            queryBuilder.AppendFormat("AND T0.Recontact <= @EndingDate)");
            queryBuilder.AppendFormat("AND (T0.AttendEmpl = @OwnerId");
            queryBuilder.AppendFormat("OR T0.AttendUser = @UserId)");
            queryBuilder.AppendFormat("{0}", sqlBuilder.ToString());

            var dataLayerCommand = new DataLayerCommand(queryBuilder.ToString());

            dataLayerCommand.AddParameter("@BeginningDate", startingTime.Date, DateTimeParameterOptions.DateOnly);
            dataLayerCommand.AddParameter("@EndingDate", endingTime.Date, DateTimeParameterOptions.DateOnly);

            dataLayerCommand.AddParameter("@OwnerId", userIdentificationObject.EmployeeId);
            dataLayerCommand.AddParameter("@UserId", userIdentificationObject.UserId);

            using (IDataLayerReader dataLayerReader = _dataLayerInstance.GetRecords(dataLayerCommand))
            {
                foreach (IDataLayerReaderRow dataLayerReaderRow in dataLayerReader.Rows)
                {
                    var activityCode = dataLayerReaderRow.GetValueAsInteger("ActivityCode");
                    var cardCode = dataLayerReaderRow.GetValueAsString("CardCode");
                    var activityString = dataLayerReaderRow.GetValueAsString("Activity");
                    // Single-letter action codes map case-insensitively onto ActivityTypes; an
                    // unrecognized letter is treated as a call.
                    var activity = activityString.ToUpperInvariant() switch
                    {
                        "C" => ActivityTypes.Call,
                        "M" => ActivityTypes.Meeting,
                        "T" => ActivityTypes.Task,
                        "E" => ActivityTypes.Email,
                        "P" => ActivityTypes.Personal,
                        "N" => ActivityTypes.Note,
                        _ => ActivityTypes.Call
                    };
                    var remarks = dataLayerReaderRow.GetValueAsString("Remarks");
                    var startDate = dataLayerReaderRow.GetValueAsDateTime("StartDate");
                    var endDate = dataLayerReaderRow.GetValueAsDateTime("EndDate");
                    var startTime = dataLayerReaderRow.GetValueAsInteger("StartTime");
                    var endTime = dataLayerReaderRow.GetValueAsInteger("EndTime");
                    
                    // The integer times are rendered with the invariant culture before B1Time
                    // reads them; only the time-of-day part of the result is used later, added
                    // onto the separate start and end dates.
                    var startTimeAsDateTime = new B1Time(startTime.ToString(CultureInfo.InvariantCulture)).GetAsDateTime();
                    var endTimeAsDateTime = new B1Time(endTime.ToString(CultureInfo.InvariantCulture)).GetAsDateTime();
                    var content = dataLayerReaderRow.GetValueAsString("Content");

                    var employeeId = dataLayerReaderRow.GetValueAsInteger("Employee");
                    var selectedActivityUserTypeAndId = new SelectedActivityUserTypeAndId();
                    if (employeeId != -1)
                    {
                        selectedActivityUserTypeAndId.Id = employeeId;
                        selectedActivityUserTypeAndId.UserType = UserType.Employee;
                    }

                    var userId = dataLayerReaderRow.GetValueAsInteger("B1User");
                    if (userId != -1)
                    {
                        selectedActivityUserTypeAndId.Id = userId;
                        selectedActivityUserTypeAndId.UserType = UserType.User;
                    }

                    var reminder = dataLayerReaderRow.GetValueAsBoolean("Reminder");
                    var reminderTypeString = dataLayerReaderRow.GetValueAsString("ReminderType");
                    var recurring = dataLayerReaderRow.GetValueAsString("Recurring");

                    // Hours is the default, so any code other than "M" or "D", including an empty
                    // one, is treated as hours.
                    var reminderType = ReminderType.Hours;
                    switch (reminderTypeString.ToUpperInvariant())
                    {
                        case "M":
                            reminderType = ReminderType.Minutes;
                            break;
                        case "D":
                            reminderType = ReminderType.Days;
                            break;
                    }

                    var interval = dataLayerReaderRow.GetValueAsInteger("RecurringInterval");
                    var recurringSubOption = dataLayerReaderRow.GetValueAsInteger("RecurringSubOption");
                    // Interval and pattern start come straight from the row; the end-type switch
                    // below then fills the end settings.
                    var recurrencePattern = new RecurrencePattern();
                    recurrencePattern.Interval = interval;
                    recurrencePattern.PatternStartDate = dataLayerReaderRow.GetValueAsDateTime("RecurringStartDate");
                    // Compared as stored, without upper-casing; any other value leaves the
                    // pattern's end settings at their defaults.
                    switch (dataLayerReaderRow.GetValueAsString("RecurringEndType"))
                    {
                        case "N": //neverending
                            recurrencePattern.NoEndDate = true;
                            break;
                        case "C": //count occurences
                            recurrencePattern.Occurrences = dataLayerReaderRow.GetValueAsInteger("RecurringOccurences");
                            // An occurrence-count end sets the end date to DateTime.MinValue
                            // alongside the count.
                            recurrencePattern.PatternEndDate = DateTime.MinValue;
                            break;
                        case "D": //end date
                            recurrencePattern.PatternEndDate = dataLayerReaderRow.GetValueAsDateTime("RecurringEndDate");
                            break;
                    }

                    //Configure RecurrenceType
                    RecurrenceType recurringType;
                    // Every branch, including the default, assigns recurringType, which lets the
                    // compiler accept its use after the switch.
                    switch (recurring.ToUpperInvariant())
                    {
                        case "N":
                            recurringType = RecurrenceType.None;
                            break;
                        case "D":
                            recurringType = RecurrenceType.Daily;
                            // Daily sub-option 2 resets Interval to 0 and sets the weekday mask in
                            // place of a day interval.
                            if (recurringSubOption == 2) //workday
                            {
                                recurrencePattern.Interval = 0;
                                recurrencePattern.DayOfWeekMask = DaysOfWeek.EveryWeekDay; //every work
                            }
                            break;
                        case "W":
                            recurringType = RecurrenceType.Weekly;
                            // The mask is the OR of every day whose column reads true, so Monday
                            // and Thursday set gives Monday | Thursday, and no day set leaves
                            // None.
                            DaysOfWeek daysOfWeekMask = DaysOfWeek.None;
                            if (dataLayerReaderRow.GetValueAsBoolean("RecurringMonday"))
                            {
                                daysOfWeekMask |= DaysOfWeek.Monday;
                            }
                            if (dataLayerReaderRow.GetValueAsBoolean("RecurringTuesday"))
                            {
                                daysOfWeekMask |= DaysOfWeek.Tuesday;
                            }
                            if (dataLayerReaderRow.GetValueAsBoolean("RecurringWednesday"))
                            {
                                daysOfWeekMask |= DaysOfWeek.Wednesday;
                            }
                            if (dataLayerReaderRow.GetValueAsBoolean("RecurringThursday"))
                            {
                                daysOfWeekMask |= DaysOfWeek.Thursday;
                            }
                            if (dataLayerReaderRow.GetValueAsBoolean("RecurringFriday"))
                            {
                                daysOfWeekMask |= DaysOfWeek.Friday;
                            }
                            if (dataLayerReaderRow.GetValueAsBoolean("RecurringSaturday"))
                            {
                                daysOfWeekMask |= DaysOfWeek.Saturday;
                            }
                            if (dataLayerReaderRow.GetValueAsBoolean("RecurringSunday"))
                            {
                                daysOfWeekMask |= DaysOfWeek.Sunday;
                            }
                            recurrencePattern.DayOfWeekMask = daysOfWeekMask;
                            break;
                        case "M":
                            // Sub-option 1 repeats on a fixed day of the month; any other value
                            // repeats on the n-th weekday, with the week number as Instance and
                            // the weekday translated by GetDayInWeek.
                            if (recurringSubOption == 1)
                            {
                                recurringType = RecurrenceType.MonthlyByMonthDay;
                                recurrencePattern.DayOfMonth = dataLayerReaderRow.GetValueAsInteger("RecurringDayInMonth");
                            }
                            else
                            {
                                recurringType = RecurrenceType.MonthlyByWeekDay;
                                recurrencePattern.Instance = dataLayerReaderRow.GetValueAsInteger("RecurringWeek");
                                recurrencePattern.DayOfWeekMask = GetDayInWeek(dataLayerReaderRow.GetValueAsInteger("RecurringDayOfWeek"));
                            }
                            break;
                        case "A":
                            // Yearly follows the monthly split on the sub-option and adds the
                            // month to either form.
                            if (recurringSubOption == 1)
                            {
                                recurringType = RecurrenceType.YearlyByMonthDay;
                                recurrencePattern.DayOfMonth = dataLayerReaderRow.GetValueAsInteger("RecurringDayInMonth");
                                recurrencePattern.MonthOfYear = dataLayerReaderRow.GetValueAsInteger("RecurringMonth");
                            }
                            else
                            {
                                recurringType = RecurrenceType.YearlyByWeekDay;
                                recurrencePattern.Instance = dataLayerReaderRow.GetValueAsInteger("RecurringWeek");
                                recurrencePattern.DayOfWeekMask = GetDayInWeek(dataLayerReaderRow.GetValueAsInteger("RecurringDayOfWeek"));
                                recurrencePattern.MonthOfYear = dataLayerReaderRow.GetValueAsInteger("RecurringMonth");
                            }
                            break;
                        default:
                            recurringType = RecurrenceType.None;
                            break;
                    }
                    // Set after the switch so every branch, the default included, writes its type
                    // onto the pattern.
                    recurrencePattern.RecurrenceType = recurringType;

                    // The stored quantity is converted to minutes: 2 hours become 120, 1 day
                    // becomes 1440, and minutes stay as stored.
                    var reminderTime = dataLayerReaderRow.GetValueAsDouble("ReminderTime");
                    switch (reminderType)
                    {
                        case ReminderType.Hours:
                            reminderTime *= 60;
                            break;
                        case ReminderType.Days:
                            reminderTime *= 60 * 24;
                            break;
                    }

                    var closed = false;
                    if (dataLayerReaderRow.GetValueAsString("Closed").ToUpperInvariant().Equals("Y"))
                    {
                        closed = true;
                    }

                    var priority = dataLayerReaderRow.GetValueAsInteger("Priority");

                    // Start and end join each date with its time of day; the all-day flag is true
                    // only when end time minus start time is exactly one day. The (int) cast drops
                    // any fractional minutes, so 1.5 becomes 1.
                    activities.Add(
                        new CalendarItem(remarks, content, dataLayerReaderRow.GetValueAsDateTime("LastUpdated"),
                                         startDate.Date.Add(startTimeAsDateTime.TimeOfDay),
                                         endDate.Date.Add(endTimeAsDateTime.TimeOfDay),
                                         (endTimeAsDateTime - startTimeAsDateTime) == TimeSpan.FromDays(1),
                                         dataLayerReaderRow.GetValueAsBoolean("Private"), reminder,
                                         (int)reminderTime, (CalendarPriority)priority, recurrencePattern,
                                         activityCode, activity, cardCode, closed, database));
                }
            }
            return activities;
        }

        /// <summary>
        /// Maps 1 to 7 onto Monday through Sunday, so 3 gives Wednesday; any other number gives
        /// None.
        /// </summary>
        private static DaysOfWeek GetDayInWeek(int dayInWeek)
        {
            switch (dayInWeek)
            {
                case 1:
                    return DaysOfWeek.Monday;
                case 2:
                    return DaysOfWeek.Tuesday;
                case 3:
                    return DaysOfWeek.Wednesday;
                case 4:
                    return DaysOfWeek.Thursday;
                case 5:
                    return DaysOfWeek.Friday;
                case 6:
                    return DaysOfWeek.Saturday;
                case 7:
                    return DaysOfWeek.Sunday;
                default:
                    return DaysOfWeek.None;
            }
        }

        /// <summary>
        /// Handling adding attachments to SAP. Queues the new attachments and starts the AttachmentsTimer to process the queue.
        /// </summary>
        private void HandleAttachmentUploads(string apikey, List<IAttachmentModel> models)
        {
            // Only attachments flagged New are queued; entries already stored are passed over, and
            // StartTimer runs after the loop even if none was queued.
            foreach (IAttachmentModel attachment in models.Where(x => x.New))
            {
                _timer.AddFile(apikey, attachment);
            }

            _timer.StartTimer();
        }

        /// <summary>
        /// Getting an existing activity for a given number. If nothing is found an exception is thrown. If found, an activity transport object is created based on the found activity.
        /// </summary>
        /// <exception cref="ServerException"></exception>
        public ExistingActivityResponse Get(HeaderPacket header, ExistingActivityRequest request)
        {
            // Looks up one activity by request.PrimaryKey, including its UDF values, attachments,
            // linked document and, for meetings, the meeting address, and wraps it in an
            // ExistingActivityResponse. The ServerException carries code "BOYX_02" and the
            // database name.
            var returnActivityList = new List<IActivityTransportObject>();

            var activitySqlBuilder = _sqlHelper.InitializeSqlBuilder();
            var udfs = new Dictionary<string, UdfValue>();
            // The empty udfs dictionary is handed to the UDF controller with the request; the loop
            // further down reads whatever entries that call put into it.
            var udfSqlPart = _udfController.GetUdfSqlForDbAndTable(new UdfsRequest(request.DatabaseToWorkWith, "OCLG"), udfs, false);
            var quotedDatabase = QuoteDatabaseName(request.DatabaseToWorkWith);

            activitySqlBuilder.AppendFormat("SELECT T0.ClgCode AS ActivityCode, ");
            // The UDF fragment sits between the first column and CardCode, so it is placed among
            // the select list's columns.
            activitySqlBuilder.AppendFormat(udfSqlPart);
            activitySqlBuilder.AppendFormat("T0.CardCode AS CardCode, ");
            activitySqlBuilder.AppendFormat("T0.CntctCode AS ContactCode, ");
            activitySqlBuilder.AppendFormat("T0.Action AS Activity,");
            activitySqlBuilder.AppendFormat("T0.CntctType AS Type, ");
            activitySqlBuilder.AppendFormat("T0.CntctSbjct AS Subject, ");
            activitySqlBuilder.AppendFormat("T0.Details AS Remarks,");
            activitySqlBuilder.AppendFormat("T0.Recontact AS StartDate, ");
            activitySqlBuilder.AppendFormat("T0.endDate AS EndDate,");
            activitySqlBuilder.AppendFormat("T0.BeginTime AS StartTime,");
            activitySqlBuilder.AppendFormat("T0.ENDTime AS EndTime,");
            activitySqlBuilder.AppendFormat("T0.Notes AS Content,");
            activitySqlBuilder.AppendFormat("ISNULL(T0.AttendEmpl,-1) AS Employee,");
            activitySqlBuilder.AppendFormat("ISNULL(T0.AttendUser,-1) AS B1User,");
            activitySqlBuilder.AppendFormat("T0.Reminder AS Reminder,");
            activitySqlBuilder.AppendFormat("T0.RemType AS ReminderType,");
            activitySqlBuilder.AppendFormat("T0.RemQty AS ReminderTime,");
            activitySqlBuilder.AppendFormat("T0.prevActvty AS PreviousActivityNumber,");
            activitySqlBuilder.AppendFormat("T0.RecurPat AS Recurring,");
            activitySqlBuilder.AppendFormat("T0.Closed AS Closed,");
            activitySqlBuilder.AppendFormat("T0.DocType AS LinkedDocType, ");
            activitySqlBuilder.AppendFormat("T0.DocNum AS LinkedDocNum, ");
            activitySqlBuilder.AppendFormat("T0.AtcEntry AS AttachmentEntry, ");
            activitySqlBuilder.AppendFormat("T0.DocEntry AS LinkedDocEntry, ");
            activitySqlBuilder.AppendFormat("T0.Location AS MeetingLocation, ");
            activitySqlBuilder.AppendFormat("T0.AddrType AS AddressType,");
            activitySqlBuilder.AppendFormat("T0.AddrName AS AddressName,");
            activitySqlBuilder.AppendFormat("T0.street AS MeetingStreet, ");
            activitySqlBuilder.AppendFormat("T0.city AS MeetingCity, ");
            activitySqlBuilder.AppendFormat("T0.room AS MeetingRoom, ");
            activitySqlBuilder.AppendFormat("T0.state AS MeetingState, ");
            activitySqlBuilder.AppendFormat("T0.country AS MeetingCountry, ");
            activitySqlBuilder.AppendFormat("T1.CardName AS CardName");
            activitySqlBuilder.AppendFormat("FROM [{0}].dbo.OCLG T0", quotedDatabase);
            activitySqlBuilder.AppendFormat("JOIN [{0}].dbo.OCRD T1 ON T0.CardCode = T1.CardCode", quotedDatabase);
            activitySqlBuilder.AppendFormat("WHERE T0.ClgCode = @Number");
            var getActivityDataLayerCommand = new DataLayerCommand(activitySqlBuilder.ToString());
            getActivityDataLayerCommand.AddParameter("@Number", request.PrimaryKey);
            // GetRecord reads a single row; when HasRow is false the method throws before any
            // column is read.
            using (IDataLayerRecord dataLayerRecord = _dataLayerInstance.GetRecord(getActivityDataLayerCommand))
            {
                if (!dataLayerRecord.HasRow)
                {
                    throw new ServerException($"Activity with number {request.PrimaryKey} was not found.", "BOYX_02", request.DatabaseToWorkWith);
                }

                var activityCode = dataLayerRecord.GetValueAsInteger("ActivityCode");
                var cardCode = dataLayerRecord.GetValueAsString("CardCode");
                var contactCode = dataLayerRecord.GetValueAsInteger("ContactCode");
                var activityString = dataLayerRecord.GetValueAsString("Activity");
                var activity = activityString.ToUpperInvariant() switch
                {
                    "C" => ActivityTypes.Call,
                    "M" => ActivityTypes.Meeting,
                    "T" => ActivityTypes.Task,
                    "E" => ActivityTypes.Email,
                    "P" => ActivityTypes.Personal,
                    "N" => ActivityTypes.Note,
                    _ => ActivityTypes.Call
                };
                var type = dataLayerRecord.GetValueAsInteger("Type");
                var subject = dataLayerRecord.GetValueAsInteger("Subject");
                var remarks = dataLayerRecord.GetValueAsString("Remarks");
                var startDate = dataLayerRecord.GetValueAsDateTime("StartDate");
                var endDate = dataLayerRecord.GetValueAsDateTime("EndDate");
                var startTime = dataLayerRecord.GetValueAsInteger("StartTime");
                var endTime = dataLayerRecord.GetValueAsInteger("EndTime");
                var startTimeAsDateTime = (new B1Time(startTime.ToString(CultureInfo.InvariantCulture)).GetAsDateTime());
                var endTimeAsDateTime = (new B1Time(endTime.ToString(CultureInfo.InvariantCulture)).GetAsDateTime());
                var content = dataLayerRecord.GetValueAsString("Content");

                // When both an employee and a user are assigned, the user check runs second and
                // wins; with neither, the default SelectedActivityUserTypeAndId is passed on.
                var employeeId = dataLayerRecord.GetValueAsInteger("Employee");
                var selectedActivityUserTypeAndId = new SelectedActivityUserTypeAndId();
                if (employeeId != -1)
                {
                    selectedActivityUserTypeAndId.Id = employeeId;
                    selectedActivityUserTypeAndId.UserType = UserType.Employee;
                }

                var userId = dataLayerRecord.GetValueAsInteger("B1User");
                if (userId != -1)
                {
                    selectedActivityUserTypeAndId.Id = userId;
                    selectedActivityUserTypeAndId.UserType = UserType.User;
                }

                // Reminder is read as text here and is true only for "Y" in any case, whereas the
                // calendar query reads the same column as a boolean.
                var reminder = dataLayerRecord.GetValueAsString("Reminder").ToUpperInvariant().Equals("Y");
                var reminderTypeString = dataLayerRecord.GetValueAsString("ReminderType");

                // Same rule as the calendar query: "M" is minutes, "D" is days, anything else is
                // hours.
                var reminderType = ReminderType.Hours;
                if (reminderTypeString.ToUpperInvariant() == "M")
                {
                    reminderType = ReminderType.Minutes;
                }
                else if (reminderTypeString.ToUpperInvariant() == "D")
                {
                    reminderType = ReminderType.Days;
                }

                // The reminder quantity stays in its stored unit and travels with reminderType,
                // unlike the minute conversion in the calendar query.
                var reminderTime = dataLayerRecord.GetValueAsDouble("ReminderTime");
                var prevActivity = dataLayerRecord.GetValueAsInteger("PreviousActivityNumber");

                var customerOrVendorName = dataLayerRecord.GetValueAsString("CardName");

                var closed = false;
                if (dataLayerRecord.GetValueAsString("Closed").ToUpperInvariant().Equals("Y"))
                {
                    closed = true;
                }

                var recurring = dataLayerRecord.GetValueAsString("Recurring");
                var recurrency = RecurrenceType.None;
                // Only the recurrence kind is mapped: monthly and yearly always become the
                // by-month-day forms, and an unrecognized letter stays None.
                switch (recurring.ToUpperInvariant())
                {
                    case "N":
                        recurrency = RecurrenceType.None;
                        break;
                    case "D":
                        recurrency = RecurrenceType.Daily;
                        break;
                    case "W":
                        recurrency = RecurrenceType.Weekly;
                        break;
                    case "M":
                        recurrency = RecurrenceType.MonthlyByMonthDay;
                        break;
                    case "A":
                        recurrency = RecurrenceType.YearlyByMonthDay;
                        break;
                }

                var udfSetsForUpdate = new List<IUdfValue>();
                // Each UDF definition is cloned, then filled from its column named "U_" plus the
                // alias, so alias "Region" reads "U_Region" and its display text from
                // "U_Region_RELATEDVALUE".
                foreach (KeyValuePair<string, UdfValue> udfValueSet in udfs)
                {
                    IUdfValue udfValue = udfValueSet.Value.Clone();
                    var udfStringColumn = $"U_{udfValueSet.Value.Alias}";
                    switch (udfValueSet.Value.Type)
                    {
                        case UdfType.Alpha:
                        case UdfType.Link:
                            udfValue.ValueAsString = dataLayerRecord.GetValueAsString(udfStringColumn);
                            break;
                        case UdfType.Integer:
                            udfValue.ValueAsInteger = dataLayerRecord.GetValueAsInteger(udfStringColumn);
                            break;
                        case UdfType.Decimal:
                            udfValue.ValueAsDouble = dataLayerRecord.GetValueAsDouble(udfStringColumn);
                            break;
                        case UdfType.Date:
                            udfValue.ValueAsDateTime = dataLayerRecord.GetValueAsDateTime(udfStringColumn);
                            break;
                        default:
                            // A UDF type outside these five aborts the whole Get with an
                            // exception, so no partial response is returned.
                            throw new ArgumentOutOfRangeException();
                    }
                    // Read for every UDF type, not only Link, and stored alongside the typed
                    // value.
                    udfValue.RelatedTableDisplayValue = dataLayerRecord.GetValueAsString(udfStringColumn + "_RELATEDVALUE");
                    udfSetsForUpdate.Add(udfValue);
                }

                //Handle attachments!
                var attachmentEntry = dataLayerRecord.GetValueAsString("AttachmentEntry");
                var attachmentsModel = new List<IAttachmentModel>();
                // Attachments are looked up only when the activity has a non-blank attachment
                // entry; otherwise the list stays empty.
                if (!string.IsNullOrWhiteSpace(attachmentEntry))
                {
                    var attachmentController = new AttachmentsController();
                    string attachmentSqlForDbAndTable = attachmentController.GetAttachmentSqlForDbAndTable(request.DatabaseToWorkWith, attachmentEntry, false);
                    using (IDataLayerReader dataLayerReader = _dataLayerInstance.GetRecords(attachmentSqlForDbAndTable))
                    {
                        foreach (IDataLayerReaderRow attachment in dataLayerReader.Rows)
                        {
                            var fileExt = attachment.GetValueAsString("FileExt");
                            var fileName = attachment.GetValueAsString("FileName");
                            // The full file name joins name and extension with a dot, so "report"
                            // and "pdf" give "report.pdf"; each model is tagged with the request's
                            // database.
                            var tmp = new AttachmentModel
                            {
                                AttachmentDate = attachment.GetValueAsDateTime("Date"),
                                AttachmentPath = attachment.GetValueAsString("srcPath"),
                                FileExtension = fileExt,
                                Filename = fileName,
                                FullFilename = $"{fileName}.{fileExt}",
                                AbsEntry = attachment.GetValueAsInteger("AbsEntry"),
                                Line = attachment.GetValueAsInteger("Line"),
                                Database = request.DatabaseToWorkWith,
                            };
                            attachmentsModel.Add(tmp);
                        }
                    }
                }

                var linkedDocType = dataLayerRecord.GetValueAsString("LinkedDocType");
                var linkedDocNum = string.Empty;
                var linkedDocEntry = string.Empty;
                // Document number and entry are read only when a linked document type other than
                // "-1" is stored; otherwise both stay empty strings.
                if (linkedDocType != "-1")
                {
                    linkedDocNum = dataLayerRecord.GetValueAsString("LinkedDocNum");
                    linkedDocEntry = dataLayerRecord.GetValueAsString("LinkedDocEntry");
                }

                //Construct the activity packet!
                var activityTransportObject = new ActivityTransportObject(request.DatabaseToWorkWith, activityCode, customerOrVendorName, cardCode, contactCode, activity, type, subject, remarks, startDate, endDate, startTimeAsDateTime, endTimeAsDateTime, content, selectedActivityUserTypeAndId, reminder, reminderType, reminderTime, closed, recurrency, prevActivity, new List<IUdfUpdateRequest>(), udfSetsForUpdate, attachmentsModel, linkedDocType, linkedDocEntry, linkedDocNum);
                // Only meetings get an address; "S" in any case selects ship-to, anything else
                // bill-to, and the fields with no column here are passed as empty strings.
                if (activity == ActivityTypes.Meeting)
                {
                    AddressType addressType = dataLayerRecord.GetValueAsString("AddressType").ToUpperInvariant() == "S" ? AddressType.ShipTo : AddressType.BillTo;
                    activityTransportObject.MeetingAddress = new Address(addressType, dataLayerRecord.GetValueAsString("AddressName"), dataLayerRecord.GetValueAsString("MeetingStreet"), "", dataLayerRecord.GetValueAsString("MeetingCity"), dataLayerRecord.GetValueAsString("MeetingState"), "", dataLayerRecord.GetValueAsString("MeetingCountry"), "", dataLayerRecord.GetValueAsString("MeetingRoom"));
                }
                returnActivityList.Add(activityTransportObject);
            }
            // Because a missing row throws earlier, the list handed to the response always holds
            // exactly one activity.
            return new ExistingActivityResponse(request.DatabaseToWorkWith, returnActivityList);
        }

        /// <summary>
        /// Adds an activity through the DI API worker and returns its new code together with a
        /// B1ActivityForSalesOpportunity built from that code, the activity type's enum name and
        /// the remarks.
        /// </summary>
        public IResponse Add(HeaderPacket header, ISingleDatabaseRequest request)
        {
            // The request must be a NewActivityRequest; any other type makes this cast throw
            // InvalidCastException.
            var addActivityRequest = (NewActivityRequest)request;

            //Do attachments!
            if (addActivityRequest.ActivityTransportObject.Attachments?.Count > 0)
            {
                // New attachments are queued before the worker call, so the timer receives them
                // even if adding the activity fails afterwards; a null attachment list skips this
                // step, as null?.Count > 0 is false.
                HandleAttachmentUploads(header.ApiKey, addActivityRequest.ActivityTransportObject.Attachments);
            }

            // Connection details are resolved from the request header and the target database
            // before the worker is called.
            SapConnectionInformation connectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(header, addActivityRequest.DatabaseToWorkWith);
            var newActivityCode = DiApiWorkerController.Instance.AddNewActivity(connectionInformation, addActivityRequest.ActivityTransportObject);
            return new NewActivityResponse(newActivityCode, addActivityRequest.DatabaseToWorkWith, new B1ActivityForSalesOpportunity(newActivityCode, addActivityRequest.ActivityTransportObject.Activity.ToString(), addActivityRequest.ActivityTransportObject.Remarks));
        }

        /// <summary>
        /// Updates an existing activity through the DI API worker and answers with the activity
        /// code from the transport object, not a value returned by the worker.
        /// </summary>
        public IResponse Update(HeaderPacket header, ISingleDatabaseRequest request)
        {
            var updateActivityRequest = (UpdateActivityRequest)request;

            //Do attachments!
            if (updateActivityRequest.ActivityTransportObject.Attachments?.Count > 0)
            {
                // As in Add, new attachments are queued before the worker call, and a null or
                // empty list skips the step.
                HandleAttachmentUploads(header.ApiKey, updateActivityRequest.ActivityTransportObject.Attachments);
            }

            SapConnectionInformation connectionInformation = SubscriptionController.GetConnectionInformationFromRequestAndDatabase(header, updateActivityRequest.DatabaseToWorkWith);
            DiApiWorkerController.Instance.UpdateActivity(connectionInformation, updateActivityRequest.ActivityTransportObject);
            // The activity code is turned into a string for the response together with the
            // database name.
            return new UpdateActivityResponse(updateActivityRequest.ActivityTransportObject.ActivityCode.ToString(), updateActivityRequest.DatabaseToWorkWith);
        }
    }
}
