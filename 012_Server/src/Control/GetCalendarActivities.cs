/*
 * Reads activities from the OCLG table of one company database and turns each row into a
 * CalendarItem. Rows are limited to a date range, to a given employee or user, and to the
 * requested activity kinds. Get first builds an OR chain of Action codes from the ActivityTypes
 * flags and appends it to a parameterised SELECT. It then walks every returned row, translating
 * the single-letter codes for activity, reminder unit, recurrence and recurrence end into the
 * model's enums, with GetDayInWeek converting the numeric weekday columns. The data layer instance
 * given to the constructor backs the SqlHelper that starts the query and also runs it.
 */
using Elderix.Utilities;
using Common.Interfaces.Model;
using Common.Model;
using Connector.Web.Shared.Model;
using SBO.DataAccess;
using ServerComponent.Worker.Model;
using ServerComponent.Shared.Model;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace ServerComponent.Worker.Control
{
    /// <summary>
    /// Controller to get calendar activities from SAP Business One
    /// </summary>
    public class GetCalendarActivities : IDataGetController<ICalendarActivitiesRequest, List<CalendarItem>>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dataLayerInstance">The data layer instance</param>
        public GetCalendarActivities(IDataLayerInstance dataLayerInstance)
        {
            // Kept to run the query in Get; the SqlHelper built over the same instance supplies
            // the initial SqlBuilder.
            this._dataLayerInstance = dataLayerInstance;
            this._sqlHelper = new SqlHelper(dataLayerInstance);
        }

        /// <summary>
        /// Main controller call to get calendar activities from SAP Business One
        /// </summary>
        /// <param name="header">The header packet with all our ID information</param>
        /// <param name="request">The request packet with filter information on what to request</param>
        /// <returns>A list of CalendarItem observations</returns>
        public List<CalendarItem> Get(HeaderPacket header, ICalendarActivitiesRequest request)
        {
            // Stays empty rather than null when no rows match, so callers always receive a list
            // from this method.
            var calendarItems = new List<CalendarItem>();

            var database = request.DatabaseToWorkWith;

            var userObject = request.UserIdentificationObject;

            // ActivityTypes is used as a flags enum: every flag that is set adds one Action code
            // to the filter built below.
            var activeActivitiesTypes = request.ActivityTypesToGet;

            /* First we'll built a subfilter here for all the action types that we should get, based on our ActivityTypeToGet enum flags */
            var actionTypesCondition = new SqlBuilder();
            // The clause is built as "AND (" plus one "T0.Action = x OR " per set flag plus
            // "(1=2))". For Meeting and Task it reads AND (T0.Action = 'M' OR T0.Action = 'T' OR
            // (1=2)). The always-false (1=2) closes the trailing OR; with no flag set the clause
            // becomes AND ((1=2)) and the query returns no rows at all.
            actionTypesCondition.AppendFormat($"AND (");

            // Each flag maps to the single-letter code stored in T0.Action (C, M, T, E, P, N); the
            // switch on the Activity column in the row loop uses the same letters to map back.
            if (activeActivitiesTypes.HasFlag(ActivityTypes.Phonecall))
                actionTypesCondition.AppendFormat($"T0.Action = 'C' OR ");

            if (activeActivitiesTypes.HasFlag(ActivityTypes.Meeting))
                actionTypesCondition.AppendFormat($"T0.Action = 'M' OR ");

            if (activeActivitiesTypes.HasFlag(ActivityTypes.Task))
                actionTypesCondition.AppendFormat($"T0.Action = 'T' OR ");

            if (activeActivitiesTypes.HasFlag(ActivityTypes.Email))
                actionTypesCondition.AppendFormat($"T0.Action = 'E' OR ");

            if (activeActivitiesTypes.HasFlag(ActivityTypes.Campaign))
                actionTypesCondition.AppendFormat($"T0.Action = 'P' OR ");

            if (activeActivitiesTypes.HasFlag(ActivityTypes.Note))
                actionTypesCondition.AppendFormat($"T0.Action = 'N' OR ");

            actionTypesCondition.AppendFormat($"(1=2))");

            /* Then we create our main SQlBuilder for the primary query */
            var sqlBuilder = _sqlHelper.InitializeSqlBuilder();

            // Each alias here is the name the row loop reads back through GetValueAs..., so
            // renaming an alias needs the matching change in the loop.
            sqlBuilder.AppendFormat("SELECT T0.ClgCode AS ActivityCode,");
            sqlBuilder.AppendFormat("T0.CardCode AS CardCode, ");
            sqlBuilder.AppendFormat("T0.Action AS Activity,");
            sqlBuilder.AppendFormat("T0.Details AS Remarks,");
            sqlBuilder.AppendFormat("T0.Recontact AS StartDate,");
            sqlBuilder.AppendFormat("T0.endDate AS EndDate,");
            sqlBuilder.AppendFormat("T0.BeginTime AS StartTime,");
            sqlBuilder.AppendFormat("T0.ENDTime AS EndTime,");
            sqlBuilder.AppendFormat("T0.Notes AS Content,");
            sqlBuilder.AppendFormat("ISNULL(T0.AttendEmpl,-1) AS Employee,");
            sqlBuilder.AppendFormat("ISNULL(T0.AttendUser,-1) AS B1User,");
            sqlBuilder.AppendFormat("T0.Reminder AS Reminder,");
            sqlBuilder.AppendFormat("T0.RemType AS ReminderType,");
            sqlBuilder.AppendFormat("T0.RemQty AS ReminderTime,");
            sqlBuilder.AppendFormat("T0.RecurPat AS Recurring,");
            sqlBuilder.AppendFormat("T0.Interval AS RecurringInterval,");
            sqlBuilder.AppendFormat("T0.SubOption AS RecurringSubOption,");
            sqlBuilder.AppendFormat("T0.EndType AS RecurringEndType,");
            sqlBuilder.AppendFormat("T0.SeStartDat AS RecurringStartDate,");
            sqlBuilder.AppendFormat("T0.SeEndDat AS RecurringEndDate,");
            sqlBuilder.AppendFormat("T0.MaxOccur AS RecurringOccurences,");
            sqlBuilder.AppendFormat("T0.Monday AS RecurringMonday,");
            sqlBuilder.AppendFormat("T0.Tuesday AS RecurringTuesday,");
            sqlBuilder.AppendFormat("T0.Wednesday AS RecurringWednesday,");
            sqlBuilder.AppendFormat("T0.Thursday AS RecurringThursday,");
            sqlBuilder.AppendFormat("T0.Friday AS RecurringFriday,");
            sqlBuilder.AppendFormat("T0.Saturday AS RecurringSaturday,");
            sqlBuilder.AppendFormat("T0.Sunday AS RecurringSunday,");
            sqlBuilder.AppendFormat("T0.DayInMonth AS RecurringDayInMonth,");
            sqlBuilder.AppendFormat("T0.Week AS RecurringWeek,");
            sqlBuilder.AppendFormat("T0.DayOfWeek AS RecurringDayOfWeek,");
            sqlBuilder.AppendFormat("T0.Month AS RecurringMonth,");
            sqlBuilder.AppendFormat("T0.Closed AS Closed,");
            sqlBuilder.AppendFormat("T0.personal AS Private,");
            sqlBuilder.AppendFormat("T0.Priority AS Priority,");
            sqlBuilder.AppendFormat("T0.AttendEmpl AS AssignToEmployee,");
            sqlBuilder.AppendFormat("T0.AttendUser AS AssignToUser,");
            sqlBuilder.AppendFormat("T0.U_BOY_LASTUPDATE AS LastUpdated");

            // Closing brackets in the database name are doubled so the name stays inside the [ ]
            // identifier quotes; the name is inserted as text because SQL parameters cannot name a
            // database.
            sqlBuilder.AppendFormat("FROM [{0}].dbo.OCLG T0", database?.Replace("]", "]]"));

            // Recontact must lie between the two bounds, both inclusive.
            sqlBuilder.AppendFormat("WHERE (T0.Recontact >= @BeginningDate");
            sqlBuilder.AppendFormat("AND T0.Recontact <= @EndingDate)");

            // A row qualifies when either the attending employee equals the request's employee id
            // or the attending user equals its user id.
            sqlBuilder.AppendFormat("AND (T0.AttendEmpl = @OwnerId");
            sqlBuilder.AppendFormat("OR T0.AttendUser = @UserId)");

            // The action filter goes last so its leading AND attaches to the WHERE clause built
            // above.
            sqlBuilder.AppendFormat($"{actionTypesCondition.ToString()}");

            /* Next we create our datalayer command */
            var dataLayerCommand = new DataLayerCommand(sqlBuilder.ToString());
            // Only the date part of the requested start and end is passed, so the range is
            // compared on whole dates; the DateTimeParameterOptions value is handed on to the data
            // layer with each bound.
            dataLayerCommand.AddParameter("@BeginningDate", request.StartingTime.Date, DateTimeParameterOptions.EmptyDateToTodayDate);
            dataLayerCommand.AddParameter("@EndingDate", request.EndingTime.Date, DateTimeParameterOptions.EmptyDateToTodayDate);
            dataLayerCommand.AddParameter("@OwnerId", userObject.EmployeeId);
            dataLayerCommand.AddParameter("@UserId", userObject.UserId);

            // The using block disposes the record set once every row has been turned into a
            // CalendarItem.
            using (var records = _dataLayerInstance.GetRecords(dataLayerCommand))
            {
                foreach (var record in records.Rows)
                {
                    var activityCode = record.GetValueAsInteger("ActivityCode");
                    var cardCode = record.GetValueAsString("CardCode");
                    var activity = record.GetValueAsString("Activity");
                    // Phonecall is the fallback when the Action letter matches none of the cases
                    // below, so an unrecognised code is reported as a phone call.
                    var activityType = ActivityTypes.Phonecall;

                    // Upper-casing makes the match case-insensitive; the letters mirror the filter
                    // built at the top of the method.
                    switch (activity.ToUpperInvariant())
                    {
                        case "C":
                            {
                                activityType = ActivityTypes.Phonecall;
                                break;
                            }
                        case "M":
                            {
                                activityType = ActivityTypes.Meeting;
                                break;
                            }
                        case "T":
                            {
                                activityType = ActivityTypes.Task;
                                break;
                            }
                        case "E":
                            {
                                activityType = ActivityTypes.Email;
                                break;
                            }
                        case "P":
                            {
                                activityType = ActivityTypes.Campaign;
                                break;
                            }
                        case "N":
                            {
                                activityType = ActivityTypes.Note;
                                break;
                            }
                    }

                    var remarks = record.GetValueAsString("Remarks");
                    var startDate = record.GetValueAsDateTime("StartDate");
                    var endDate = record.GetValueAsDateTime("EndDate");

                    // Begin and end times arrive as integers and are turned into strings with the
                    // invariant culture, so no culture-specific formatting reaches B1Time; only
                    // the TimeOfDay of each converted value is used later.
                    var startTime = record.GetValueAsInteger("StartTime");
                    var endTime = record.GetValueAsInteger("EndTime");

                    var start = new B1Time(startTime.ToString(CultureInfo.InvariantCulture)).GetAsDateTime();
                    var end = new B1Time(endTime.ToString(CultureInfo.InvariantCulture)).GetAsDateTime();

                    var content = record.GetValueAsString("Content");

                    var employee = record.GetValueAsInteger("Employee");
                    var selectedEmployee = new SelectedActivityUserTypeAndId();

                    if (employee != -1)
                    {
                        selectedEmployee.Id = employee;
                        selectedEmployee.UserType = UserType.Employee;
                    }

                    var b1User = record.GetValueAsInteger("B1User");

                    if (b1User != -1)
                    {
                        selectedEmployee.Id = b1User;
                        selectedEmployee.UserType = UserType.B1User;
                    }

                    var reminder = record.GetValueAsBoolean("Reminder");
                    var reminderType = record.GetValueAsString("ReminderType");

                    // The recurrence letter read here is translated into a RecurrenceType further
                    // down.
                    var upcomingRecurring = record.GetValueAsString("Recurring");
                    // Hours is the fallback for an unrecognised reminder unit, which then
                    // multiplies the reminder quantity by 60.
                    var recType = Common.Model.ReminderType.Hours;

                    switch (reminderType.ToUpperInvariant())
                    {
                        case "M":
                            recType = Common.Model.ReminderType.Minutes;
                            break;

                        case "H":
                            recType = Common.Model.ReminderType.Hours;
                            break;

                        case "D":
                            recType = Common.Model.ReminderType.Days;
                            break;
                    }

                    var interval = record.GetValueAsInteger("RecurringInterval");
                    var recurringSubOption = record.GetValueAsInteger("RecurringSubOption");

                    RecurrencePattern recurrencePattern = new RecurrencePattern();
                    // Interval is taken from the row first; the daily every-weekday case below
                    // overrides it with 0.
                    recurrencePattern.Interval = interval;

                    recurrencePattern.PatternStartDate = record.GetValueAsDateTime("RecurringStartDate");

                    // The end type is matched exactly, without upper-casing. Any letter other than
                    // N, C or D leaves NoEndDate, Occurrences and PatternEndDate at
                    // RecurrencePattern's defaults.
                    switch (record.GetValueAsString("RecurringEndType"))
                    {
                        case "N":
                            /* No end date */
                            recurrencePattern.NoEndDate = true;
                            break;

                        case "C":
                            /* Number of occurences */
                            recurrencePattern.Occurrences = record.GetValueAsInteger("RecurringOccurences");
                            // Count-based end: PatternEndDate is set to DateTime.MinValue so only
                            // Occurrences marks the end.
                            recurrencePattern.PatternEndDate = DateTime.MinValue;
                            break;

                        case "D":
                            /* End date */
                            recurrencePattern.PatternEndDate = record.GetValueAsDateTime("RecurringEndDate");
                            break;
                    }

                    RecurrenceType recurrenceType;

                    // Translates the recurrence letter into a RecurrenceType and fills only the
                    // pattern fields that type needs; an unrecognised letter falls to default and
                    // gives None.
                    switch (upcomingRecurring.ToUpperInvariant())
                    {
                        case "N":
                            {
                                // No recurring
                                recurrenceType = RecurrenceType.None;
                                break;
                            }

                        case "D":
                            {
                                // Daily
                                recurrenceType = RecurrenceType.Daily;

                                // Sub-option 2 means every weekday: Interval is zeroed and the
                                // mask set to Monday through Friday. Any other sub-option keeps
                                // the row's Interval and sets no mask.
                                if (recurringSubOption == 2)
                                {
                                    // Every weekday
                                    recurrencePattern.Interval = 0;
                                    recurrencePattern.DayOfWeekMask =
                                        DaysOfWeek.Monday |
                                        DaysOfWeek.Tuesday |
                                        DaysOfWeek.Wednesday |
                                        DaysOfWeek.Thursday |
                                        DaysOfWeek.Friday;
                                }
                                break;
                            }

                        case "W":
                            {
                                // Weekly
                                recurrenceType = RecurrenceType.Weekly;

                                // Starts from None and ORs in one flag per day column that reads
                                // true; Monday and Thursday true gives Monday | Thursday.
                                var daysOfWeek = DaysOfWeek.None;

                                if (record.GetValueAsBoolean("RecurringMonday")) daysOfWeek |= DaysOfWeek.Monday;
                                if (record.GetValueAsBoolean("RecurringTuesday")) daysOfWeek |= DaysOfWeek.Tuesday;
                                if (record.GetValueAsBoolean("RecurringWednesday")) daysOfWeek |= DaysOfWeek.Wednesday;
                                if (record.GetValueAsBoolean("RecurringThursday")) daysOfWeek |= DaysOfWeek.Thursday;
                                if (record.GetValueAsBoolean("RecurringFriday")) daysOfWeek |= DaysOfWeek.Friday;
                                if (record.GetValueAsBoolean("RecurringSaturday")) daysOfWeek |= DaysOfWeek.Saturday;
                                if (record.GetValueAsBoolean("RecurringSunday")) daysOfWeek |= DaysOfWeek.Sunday;

                                recurrencePattern.DayOfWeekMask = daysOfWeek;
                                break;
                            }

                        // Sub-option 1 selects a fixed day of the month (MonthNth with
                        // DayOfMonth). Any other value selects an nth weekday (MonthNthDay), with
                        // RecurringWeek as Instance and RecurringDayOfWeek turned into a
                        // single-day mask.
                        case "M":
                            {
                                // Monthly
                                if (recurringSubOption == 1)
                                {
                                    // On Day
                                    recurrenceType = RecurrenceType.MonthNth;
                                    recurrencePattern.DayOfMonth = record.GetValueAsInteger("RecurringDayInMonth");
                                }
                                else
                                {
                                    // Every...
                                    recurrenceType = RecurrenceType.MonthNthDay;
                                    recurrencePattern.Instance = record.GetValueAsInteger("RecurringWeek");
                                    recurrencePattern.DayOfWeekMask = GetDayInWeek(record.GetValueAsInteger("RecurringDayOfWeek"));
                                }

                                break;
                            }

                        // Same split as the monthly case, with MonthOfYear read from the row in
                        // both branches.
                        case "A":
                            {
                                // Annually
                                if (recurringSubOption == 1)
                                {
                                    // On Day
                                    recurrenceType = RecurrenceType.YearNth;
                                    recurrencePattern.DayOfMonth = record.GetValueAsInteger("RecurringDayInMonth");
                                    recurrencePattern.MonthOfYear = record.GetValueAsInteger("RecurringMonth");
                                }
                                else
                                {
                                    // On The ...
                                    recurrenceType = RecurrenceType.YearNthDay;
                                    recurrencePattern.Instance = record.GetValueAsInteger("RecurringWeek");
                                    recurrencePattern.DayOfWeekMask = GetDayInWeek(record.GetValueAsInteger("RecurringDayOfWeek"));
                                    recurrencePattern.MonthOfYear = record.GetValueAsInteger("RecurringMonth");
                                }
                                break;
                            }
                        default:
                            recurrenceType = RecurrenceType.None;
                            break;
                    }

                    // Every branch of the switch, default included, assigns recurrenceType, so it
                    // is always set here.
                    recurrencePattern.RecurrenceType = recurrenceType;

                    // The reminder quantity is normalised to minutes: 2 with unit H gives 120, 1
                    // with unit D gives 1440, and a value with unit M is kept as is. The int cast
                    // when building the item drops any fraction, so 1.5 minutes becomes 1.
                    var remindBefore = record.GetValueAsDouble("ReminderTime");

                    switch (recType)
                    {
                        case Common.Model.ReminderType.Minutes:
                            // Do nothing - keep in minutes
                            break;

                        case Common.Model.ReminderType.Hours:
                            remindBefore *= 60;
                            break;

                        case Common.Model.ReminderType.Days:
                            remindBefore *= 60 * 24;
                            break;
                    }

                    var closed = false;

                    // Only Y, in any case, marks the activity closed; every other value leaves it
                    // open.
                    if (record.GetValueAsString("Closed").ToUpperInvariant().Equals("Y"))
                        closed = true;

                    var private2 = record.GetValueAsBoolean("Private");

                    string privateType;

                    // The boolean private column is passed on as the string PRIVATE or PUBLIC.
                    if (private2)
                        privateType = "PRIVATE";
                    else
                        privateType = "PUBLIC";

                    var priority = record.GetValueAsInteger("Priority");

                    // Read straight from the AttendUser and AttendEmpl columns, without the -1
                    // substitution applied to the Employee and B1User aliases.
                    var b1id = record.GetValueAsInteger("AssignToUser");
                    var empId = record.GetValueAsInteger("AssignToEmployee");

                    // Start and end join each date column's day with the converted time's
                    // TimeOfDay: a StartDate day plus a converted time of 09:30 gives that day at
                    // 09:30. The all-day flag is true only when the two converted times are
                    // exactly 24 hours apart. Priority is cast directly to CalendarPriority, and
                    // every item carries the request's database name.
                    var calendarItem = new CalendarItem(
                        remarks,
                        content,
                        record.GetValueAsDateTime("LastUpdated"),
                        startDate.Date + start.TimeOfDay,
                        endDate.Date + end.TimeOfDay,
                        ((end - start) == TimeSpan.FromDays(1)),
                        privateType,
                        reminder,
                        (int)remindBefore,
                        (CalendarPriority)priority,
                        recurrencePattern,
                        activityCode,
                        activityType,
                        cardCode,
                        closed,
                        database,
                        b1id,
                        empId);

                    calendarItems.Add(calendarItem);
                }
            }

            return calendarItems;
        }

        /// <summary>
        /// This methods gets a numeric DayOfWeek type and converts it into our DaysOfWeek type
        /// </summary>
        /// <param name="dayInWeek">the numeric representation</param>
        /// <returns>the enum of datys of weeks</returns>
        private static DaysOfWeek GetDayInWeek(int dayInWeek)
        {
            // The numbers run from 1 = Sunday to 7 = Saturday, so 4 gives Wednesday; any value
            // outside 1 to 7 gives None, which leaves the monthly or yearly pattern with an empty
            // day mask.
            switch (dayInWeek)
            {
                case 2: return DaysOfWeek.Monday;
                case 3: return DaysOfWeek.Tuesday;
                case 4: return DaysOfWeek.Wednesday;
                case 5: return DaysOfWeek.Thursday;
                case 6: return DaysOfWeek.Friday;
                case 7: return DaysOfWeek.Saturday;
                case 1: return DaysOfWeek.Sunday;
            }

            return DaysOfWeek.None;
        }

        /// <summary>
        /// Runs the query in Get; the constructor also hands it to the SqlHelper.
        /// </summary>
        private readonly IDataLayerInstance _dataLayerInstance;
        private readonly SqlHelper _sqlHelper;
    }
}
