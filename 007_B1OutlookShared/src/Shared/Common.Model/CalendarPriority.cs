namespace Common.Model
{
    /// <summary>
    /// The priority of an activity as SAP stores it (OCLG.Priority).
    /// </summary>
    public enum CalendarPriority
    {
        Low = 0,
        Normal = 1,
        High = 2
    }
}
