/*
 * Repetition kinds numbered 0 to 6, with the later names serving as aliases.
 */
namespace Common.Interfaces.Model
{
    public enum RecurrenceType
    {
        None = 0,
        Daily = 1,
        Weekly = 2,
        Monthly = 3,
        MonthNth = 4,
        Annually = 5,
        AnnualNth = 6,
        /// <summary>
        /// Each alias takes an earlier member's value, so it compares equal to that member and
        /// can't be a separate switch case.
        /// </summary>
        Day = Daily,
        Yearly = Annually,
        YearNth = AnnualNth,
        MonthNthDay = Monthly,
        YearNthDay = Annually,
        MonthExtended = MonthNth,
        YearExtended = AnnualNth,
    }
}
