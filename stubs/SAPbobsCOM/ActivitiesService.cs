// Stand-in for SAP's DI API (SAPbobsCOM), in memory: the activities service. AddActivity gives the
// company's next activity code (past those of OCLG); GetActivity, UpdateActivity and DeleteActivity work only on activities
// that were added in this process, and otherwise throw with the reason, as the DI API's services do.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SAPbobsCOM
{
    public class ActivitiesService
    {
        private const string Table = "Activities";

        private readonly Company _company;

        internal ActivitiesService(Company company)
        {
            _company = company;
        }

        public object GetDataInterface(ActivitiesServiceDataInterfaces dataInterface)
        {
            switch (dataInterface)
            {
                case ActivitiesServiceDataInterfaces.asdiActivity:
                    return new ActivityData(new Record());
                case ActivitiesServiceDataInterfaces.asdiActivityParams:
                case ActivitiesServiceDataInterfaces.asActivityParams:
                    return new ActivityParams();
                default:
                    throw _company.Fail(Company.InvalidValue, "Data interface " + dataInterface + " is not held by the stand-in");
            }
        }

        public ActivityParams AddActivity(Activity activity)
        {
            var data = ((ActivityData)activity).Data;
            var store = _company.Store;
            lock (store.Lock)
            {
                var code = store.NextNumber(Table, () => _company.HighestKey("OCLG", "ClgCode"));
                data.Set(code, "ActivityCode");
                store.Table(Table)[Key(code)] = data.Clone();
                return new ActivityParams { ActivityCode = code };
            }
        }

        public Activity GetActivity(ActivityParams activityParams)
        {
            var store = _company.Store;
            lock (store.Lock)
            {
                return new ActivityData(Find(store, activityParams.ActivityCode).Clone());
            }
        }

        public void UpdateActivity(Activity activity)
        {
            var data = ((ActivityData)activity).Data;
            var store = _company.Store;
            lock (store.Lock)
            {
                var code = data.Get<int>("ActivityCode");
                Find(store, code);
                store.Table(Table)[Key(code)] = data.Clone();
            }
        }

        public void DeleteActivity(ActivityParams activityParams)
        {
            var store = _company.Store;
            lock (store.Lock)
            {
                Find(store, activityParams.ActivityCode);
                store.Table(Table).Remove(Key(activityParams.ActivityCode));
            }
        }

        public ActivitiesParams GetActivityList()
        {
            var store = _company.Store;
            lock (store.Lock)
            {
                // The count covers only the activities added through this service in this process,
                // less any deleted since, and not the rows already in OCLG; the DI API lists the
                // company's activities.
                return new ActivitiesParams(store.Table(Table).Count);
            }
        }

        private Record Find(CompanyStore store, int activityCode)
        {
            Record stored;
            if (!store.Table(Table).TryGetValue(Key(activityCode), out stored))
            {
                throw _company.Fail(Company.NotFound, "Activity " + activityCode + ": no matching record found");
            }

            return stored;
        }

        private static string Key(int activityCode) => activityCode.ToString(CultureInfo.InvariantCulture);
    }

    public class ActivityParams
    {
        public int ActivityCode { get; set; }
    }

    // The list of the activities held.
    public class ActivitiesParams
    {
        internal ActivitiesParams(int count)
        {
            Count = count;
        }

        public int Count { get; }
    }

    // An interface, as in the DI API, so that it can have a member named Activity.
    public interface Activity
    {
        int ActivityCode { get; }
        string CardCode { get; set; }
        int ContactPersonCode { get; set; }
        BoActivities Activity { get; set; }
        int ActivityType { get; set; }
        int Subject { get; set; }
        string Street { get; set; }
        string City { get; set; }
        string Room { get; set; }
        string Country { get; set; }
        string State { get; set; }
        DateTime StartDate { get; set; }
        DateTime StartTime { get; set; }
        DateTime EndTime { get; set; }
        DateTime EndDuedate { get; set; }
        string Details { get; set; }
        string Notes { get; set; }
        int HandledBy { get; set; }
        int HandledByEmployee { get; set; }
        BoYesNoEnum Reminder { get; set; }
        double ReminderPeriod { get; set; }
        BoDurations ReminderType { get; set; }
        string DocTypeEx { get; set; }
        string DocEntry { get; set; }
        int AttachmentEntry { get; set; }
        BoYesNoEnum Closed { get; set; }
        int PreviousActivity { get; set; }
        int SalesOpportunityId { get; set; }
        int SalesOpportunityLine { get; set; }
        RecurrencePatternEnum RecurrencePattern { get; set; }
        RepeatOptionEnum RepeatOption { get; set; }
        int Interval { get; set; }
        BoYesNoEnum Monday { get; set; }
        BoYesNoEnum Tuesday { get; set; }
        BoYesNoEnum Wednesday { get; set; }
        BoYesNoEnum Thursday { get; set; }
        BoYesNoEnum Friday { get; set; }
        BoYesNoEnum Saturday { get; set; }
        BoYesNoEnum Sunday { get; set; }
        int RecurrenceDayInMonth { get; set; }
        RecurrenceDayOfWeekEnum RecurrenceDayOfWeek { get; set; }
        RecurrenceSequenceSpecifierEnum RecurrenceSequenceSpecifier { get; set; }
        int RecurrenceMonth { get; set; }
        EndTypeEnum endType { get; set; }
        int MaxOccurrence { get; set; }
        DateTime SeriesEndDate { get; set; }
        Fields UserFields { get; }
    }

    internal class ActivityData : Activity
    {
        internal readonly Record Data;

        internal ActivityData(Record data)
        {
            Data = data;
        }

        public int ActivityCode => Data.Get<int>();
        public string CardCode { get => Data.GetString(); set => Data.Set(value); }
        public int ContactPersonCode { get => Data.Get<int>(); set => Data.Set(value); }
        public BoActivities Activity { get => Data.Get<BoActivities>(); set => Data.Set(value); }
        public int ActivityType { get => Data.Get<int>(); set => Data.Set(value); }
        public int Subject { get => Data.Get<int>(); set => Data.Set(value); }
        public string Street { get => Data.GetString(); set => Data.Set(value); }
        public string City { get => Data.GetString(); set => Data.Set(value); }
        public string Room { get => Data.GetString(); set => Data.Set(value); }
        public string Country { get => Data.GetString(); set => Data.Set(value); }
        public string State { get => Data.GetString(); set => Data.Set(value); }
        public DateTime StartDate { get => Data.Get<DateTime>(); set => Data.Set(value); }
        public DateTime StartTime { get => Data.Get<DateTime>(); set => Data.Set(value); }
        public DateTime EndTime { get => Data.Get<DateTime>(); set => Data.Set(value); }
        public DateTime EndDuedate { get => Data.Get<DateTime>(); set => Data.Set(value); }
        public string Details { get => Data.GetString(); set => Data.Set(value); }
        public string Notes { get => Data.GetString(); set => Data.Set(value); }
        public int HandledBy { get => Data.Get<int>(); set => Data.Set(value); }
        public int HandledByEmployee { get => Data.Get<int>(); set => Data.Set(value); }
        public BoYesNoEnum Reminder { get => Data.Get<BoYesNoEnum>(); set => Data.Set(value); }
        public double ReminderPeriod { get => Data.Get<double>(); set => Data.Set(value); }
        public BoDurations ReminderType { get => Data.Get<BoDurations>(); set => Data.Set(value); }
        public string DocTypeEx { get => Data.GetString(); set => Data.Set(value); }
        public string DocEntry { get => Data.GetString(); set => Data.Set(value); }
        public int AttachmentEntry { get => Data.Get<int>(); set => Data.Set(value); }
        public BoYesNoEnum Closed { get => Data.Get<BoYesNoEnum>(); set => Data.Set(value); }
        public int PreviousActivity { get => Data.Get<int>(); set => Data.Set(value); }
        public int SalesOpportunityId { get => Data.Get<int>(); set => Data.Set(value); }
        public int SalesOpportunityLine { get => Data.Get<int>(); set => Data.Set(value); }
        public RecurrencePatternEnum RecurrencePattern { get => Data.Get<RecurrencePatternEnum>(); set => Data.Set(value); }
        public RepeatOptionEnum RepeatOption { get => Data.Get<RepeatOptionEnum>(); set => Data.Set(value); }
        public int Interval { get => Data.Get<int>(); set => Data.Set(value); }
        public BoYesNoEnum Monday { get => Data.Get<BoYesNoEnum>(); set => Data.Set(value); }
        public BoYesNoEnum Tuesday { get => Data.Get<BoYesNoEnum>(); set => Data.Set(value); }
        public BoYesNoEnum Wednesday { get => Data.Get<BoYesNoEnum>(); set => Data.Set(value); }
        public BoYesNoEnum Thursday { get => Data.Get<BoYesNoEnum>(); set => Data.Set(value); }
        public BoYesNoEnum Friday { get => Data.Get<BoYesNoEnum>(); set => Data.Set(value); }
        public BoYesNoEnum Saturday { get => Data.Get<BoYesNoEnum>(); set => Data.Set(value); }
        public BoYesNoEnum Sunday { get => Data.Get<BoYesNoEnum>(); set => Data.Set(value); }
        public int RecurrenceDayInMonth { get => Data.Get<int>(); set => Data.Set(value); }
        public RecurrenceDayOfWeekEnum RecurrenceDayOfWeek { get => Data.Get<RecurrenceDayOfWeekEnum>(); set => Data.Set(value); }
        public RecurrenceSequenceSpecifierEnum RecurrenceSequenceSpecifier { get => Data.Get<RecurrenceSequenceSpecifierEnum>(); set => Data.Set(value); }
        public int RecurrenceMonth { get => Data.Get<int>(); set => Data.Set(value); }
        public EndTypeEnum endType { get => Data.Get<EndTypeEnum>(); set => Data.Set(value); }
        public int MaxOccurrence { get => Data.Get<int>(); set => Data.Set(value); }
        public DateTime SeriesEndDate { get => Data.Get<DateTime>(); set => Data.Set(value); }

        // The user fields of an activity are reached directly, as fields.
        public Fields UserFields => new Fields(Data.UserValues, false);
    }
}
