namespace Common.Interfaces.Model
{
    public interface IRecurrencePattern
    {
        RecurrenceType RecurrenceType { get; set; }
    }
}
