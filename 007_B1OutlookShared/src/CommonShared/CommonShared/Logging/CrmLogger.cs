/*
 * Wraps an NLog logger as the application's log controller. Every LogMessage overload goes through
 * Write, which maps LogEntryType to an NLog level and attaches the event time and thread as event
 * properties. When an exception is given, Write also appends the exception text to the message.
 * The path, level and flush operations act on the logger's Factory and its configuration, so they
 * affect every logger created by that factory, not just this one. ShowMessageBox posts to the
 * SynchronizationContext in Context when one is set, and otherwise shows the box on the calling
 * thread.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using NLog;
using NLog.Targets;

namespace Common.Logging
{
    /// <summary>
    /// The log controller the LogModule registers: writes through the NLog logger it was given.
    /// </summary>
    public class CrmLogger : ILogController
    {
        private readonly ILogger _logger;

        public CrmLogger(ILogger logger)
        {
            _logger = logger;
        }

        public SynchronizationContext Context { get; set; }

        public void OpenLogPath()
        {
            // Gives null when there is no configuration or no file target, and then nothing is
            // opened. Only the folder of the file is started, not the file itself.
            var path = LatestEventLogFilePath();
            if (path != null)
            {
                Process.Start(Path.GetDirectoryName(path));
            }
        }

        public void LogMessage(string message, Exception ex, LogEntryType logType = LogEntryType.Error)
        {
            Write(logType, message, ex);
        }

        /// <summary>
        /// ex must not be null, because its Message becomes the log text. Write then appends the
        /// full exception after it.
        /// </summary>
        public void LogMessage(Exception ex, LogEntryType logType = LogEntryType.Error)
        {
            Write(logType, ex.Message, ex);
        }

        public void LogMessage(string message, LogEntryType logType = LogEntryType.Information)
        {
            Write(logType, message, null);
        }

        public void ShowMessageBox(string message)
        {
            if (Context == null)
            {
                System.Windows.Forms.MessageBox.Show(message);
                return;
            }
            // Post is asynchronous, so this returns before the box appears. The message is
            // captured by the lambda.
            Context.Post(state => System.Windows.Forms.MessageBox.Show(message), null);
        }

        public string LatestEventLogFilePath()
        {
            // Only the first FileTarget among all configured targets is used. Its FileName is a
            // layout, so it is rendered against a null event to produce a concrete path.
            var fileTarget = _logger.Factory.Configuration?.AllTargets.OfType<FileTarget>().FirstOrDefault();
            return fileTarget?.FileName.Render(LogEventInfo.CreateNullEvent());
        }

        public void EnableLogLevel(LogLevel logLevel)
        {
            // Unlike LatestEventLogFilePath, this does not check Configuration for null.
            // ReconfigExistingLoggers is needed so loggers that already exist pick up the changed
            // rules.
            foreach (var rule in _logger.Factory.Configuration.LoggingRules)
            {
                rule.EnableLoggingForLevel(logLevel);
            }
            _logger.Factory.ReconfigExistingLoggers();
        }

        public void DisableLogLevel(LogLevel logLevel)
        {
            foreach (var rule in _logger.Factory.Configuration.LoggingRules)
            {
                rule.DisableLoggingForLevel(logLevel);
            }
            _logger.Factory.ReconfigExistingLoggers();
        }

        public void Dispose()
        {
            // Only flushes pending events. The logger and its factory stay usable afterwards.
            _logger.Factory.Flush();
        }

        private void Write(LogEntryType logType, string message, Exception ex)
        {
            var logEvent = new LogEventInfo(ToLogLevel(logType), _logger.Name, message) { Exception = ex };
            logEvent.Properties["EventTime"] = DateTime.Now;
            // Thread id, plus a space and the thread name when the thread has one, for example "7
            // Worker" or just "7".
            logEvent.Properties["ThreadInfo"] = Thread.CurrentThread.ManagedThreadId + (Thread.CurrentThread.Name == null ? string.Empty : " " + Thread.CurrentThread.Name);
            if (ex != null)
            {
                // The exception text goes into the message as well as the Exception property. For
                // example, "Save failed" becomes "Save failed", a newline, then ex.ToString().
                logEvent.Message = message + Environment.NewLine + ex;
            }
            _logger.Log(logEvent);
        }

        private static LogLevel ToLogLevel(LogEntryType logType)
        {
            switch (logType)
            {
                case LogEntryType.Trace:
                    return LogLevel.Trace;
                case LogEntryType.Debug:
                    return LogLevel.Debug;
                case LogEntryType.Warning:
                    return LogLevel.Warn;
                case LogEntryType.Error:
                    return LogLevel.Error;
                case LogEntryType.Fatal:
                    return LogLevel.Fatal;
                // Information, and any value without a case, maps to Info.
                default:
                    return LogLevel.Info;
            }
        }
    }
}
