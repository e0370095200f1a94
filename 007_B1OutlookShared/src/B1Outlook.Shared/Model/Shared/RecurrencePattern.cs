namespace B1Outlook.Shared.Model.Shared
{
    /// <summary>
    /// Corrosponds with activity.recurType
    /// </summary>
    public enum RecurrencePattern
    {
        /// <summary>
        /// None is 1, not 0, so default(RecurrencePattern) is an unnamed value.
        /// </summary>
        None = 1,
        Daily = 2,
        Weekly = 3,
        Monthly = 4,
        Annually = 5,
    }
}
