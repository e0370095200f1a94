using System;
using System.Threading;
using NLog;


namespace Common.Logging
{
    /// <summary>
    /// Use this interface to control how any error messages and log messages are written. 
    /// </summary>
    public interface ILogController : IDisposable
    {

        /// <summary>
        /// Settable context held by the controller. The interface does not require it to be set
        /// before logging.
        /// </summary>
        SynchronizationContext Context { get; set; }

        /// <summary>
        /// Opens the log file. 
        /// </summary>
        void OpenLogPath();

        /// <summary>
        /// Log the given message and optional type, together with the given exception.
        /// </summary>
        /// <param name="message">The message to log</param>
        /// <param name="ex">The exception to log</param>
        /// <param name="logType">Optional: The type of message to log</param>
        void LogMessage(string message, Exception ex, LogEntryType logType = LogEntryType.Error);

        /// <summary>
        /// Log the given exception.
        /// </summary>
        /// <param name="ex">Thee exception to log</param>
        /// <param name="logType">Optional: The type of the exception to log</param>
        void LogMessage(Exception ex, LogEntryType logType = LogEntryType.Error);

        /// <summary>
        /// Log the given message and optional type.
        /// </summary>
        /// <param name="message">The string to log</param>
        /// <param name="logType">Optional: The type of message to log</param>
        void LogMessage(string message, LogEntryType logType = LogEntryType.Information);

        /// <summary>
        /// Show a message box containing the given text.
        /// </summary>
        void ShowMessageBox(string message);

        /// <summary>
        /// Returns the latest event log file that has been written to in the file system.
        /// </summary>
        string LatestEventLogFilePath();

        /// <summary>
        /// Takes the log level and enables logging for that log level.
        /// </summary>
        void EnableLogLevel(LogLevel logLevel);

        /// <summary>
        /// Takes the log level and disable logging for that log level.
        /// </summary>
        void DisableLogLevel(LogLevel logLevel);
    }
}
