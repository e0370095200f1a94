/*
 * Defines enums for threat level, status and reminder units. StatusType aliases such as Win, Sold
 * and Future equal Open, Won or Lost.
 */
namespace Common.Model
{
    public enum ThreatLevel
    {
        Low = 1,
        Medium = 2,
        High = 3
    }

    public enum StatusType
    {
        Open = 1,
        Won = 2,
        Lost = 3,
        InProgress = Open,
        Win = Won,
        Loss = Lost,
        Future = Open,
        Sold = Won,
    }

    public enum ReminderType
    {
        Minutes = 0,
        Hours,
        Days
    }
}
