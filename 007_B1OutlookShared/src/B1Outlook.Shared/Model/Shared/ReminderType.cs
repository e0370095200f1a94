/*
 * Units for a reminder offset; Minutes is 0.
 */
namespace B1Outlook.Shared.Model.Shared
{
    public enum ReminderType
    {
        Minutes = 0,
        Hours = 1,
        Days = 2,
    }
}
