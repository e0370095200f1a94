/*
 * Filters for TraceLogDbHelper.GetTraceLogs: the Exclude flags drop types, FromDate and ToDate
 * bound Date, Message and Username are LIKE patterns, and Limit caps the rows.
 */
namespace Elderix.Utilities.v45.Diagnostics
{
    using System;

    public class TraceLogsGetOptions
    {
        public bool ExcludeErrors { get; set; }

        public bool ExcludeInformation { get; set; }

        public bool ExcludeVerbose { get; set; }

        public bool ExcludeWarnings { get; set; }

        public DateTime? FromDate { get; set; }

        public DateTime? ToDate { get; set; }

        public int Limit { get; set; }

        public string Message { get; set; }
        
        public string Username { get; set; }
    }
}
