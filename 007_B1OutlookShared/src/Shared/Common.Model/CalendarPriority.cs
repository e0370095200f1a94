namespace Common.Model
{
    /// <summary>
    /// The priority of an activity as SAP stores it (OCLG.Priority: 0 low, 1 normal, 2 high).
    /// </summary>
    public enum CalendarPriority
    {
    }
}
