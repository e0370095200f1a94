/*
 * Ranks log entries from Trace (-2) to Fatal (4), with ErrorDetails at 3; Info and Default are
 * aliases of Information (0).
 */
namespace Common.Logging
{
    public enum LogEntryType
    {
        Trace = -2,
        Debug = -1,
        Information = 0,
        Warning = 1,
        Error = 2,
        Fatal = 4,
        Info = Information,
        ErrorDetails = 3,
        Default = Information,
    }
}
