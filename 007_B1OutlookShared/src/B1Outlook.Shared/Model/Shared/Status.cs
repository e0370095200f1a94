namespace B1Outlook.Shared.Model.Shared
{
    /// <summary>
    /// Corrosponds with activity.Status
    /// </summary>
    public enum Status
    {
        /// <summary>
        /// Starts at 1, so zero, the default, is neither Open nor Closed.
        /// </summary>
        Open = 1,
        Closed = 2,
    }
}
