namespace SBO.DataAccess
{
    /// <summary>What of a DateTime parameter is sent.</summary>
    public enum DateTimeParameterOptions
    {
        /// <summary>Date and time as they are.</summary>
        DateAndTime = 0,

        /// <summary>The date at midnight.</summary>
        DateOnly = 1,
        AtMidnight = DateOnly,
        UseDateComponent = DateOnly,

        /// <summary>The date at midnight; today's date for an empty date (DateTime.MinValue).</summary>
        EmptyDateToTodayDate = 2
    }
}
