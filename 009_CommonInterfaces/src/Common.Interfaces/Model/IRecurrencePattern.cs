/*
 * Describes a repetition: a RecurrenceType, an interval, a DaysOfWeek mask, day, month and
 * instance numbers, and the end settings NoEndDate, Occurrences and PatternEndDate.
 */
using System;
using Common.Model;

namespace Common.Interfaces.Model
{
    public interface IRecurrencePattern
    {
        RecurrenceType RecurrenceType { get; set; }
        int Interval { get; set; }
        DaysOfWeek DayOfWeekMask { get; set; }
        int DayOfMonth { get; set; }
        int MonthOfYear { get; set; }
        int Instance { get; set; }
        bool NoEndDate { get; set; }
        int Occurrences { get; set; }
        DateTime PatternEndDate { get; set; }
    }
}
