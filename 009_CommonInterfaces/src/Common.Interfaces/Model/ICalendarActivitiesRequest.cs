namespace Common.Interfaces.Model
{
    public interface ICalendarActivitiesRequest
    {
    }
}
