namespace B1Outlook.Shared.Model.Shared
{
    /// <summary>
    /// Correcponds with activity.priority
    /// </summary>
    public enum PriorityType
    {
        /// <summary>
        /// Low is zero, so an unset priority reads as Low.
        /// </summary>
        Low = 0,
        Medium = 1,
        High = 2,
    }
}
