/*
 * Sends each trace record to a SQL Server table through a stored procedure, off the caller's
 * thread. The constructor reads ConnectionStringName from initializeData. Init then opens the
 * configured connection, has TraceLogDbHelper create the table, indexes and procedure if they are
 * absent, and builds one reusable command with six parameters. Every trace override turns its
 * arguments into an element via GetElement, and LogToDb queues _LogToDb with BeginInvoke.
 * Exceptions from setup, formatting or the queued insert are caught by ExecuteAction and appended
 * to a text file under the user's application data folder, so those failures do not reach the
 * tracing code.
 */
namespace Elderix.Utilities.v45.Diagnostics
{
    using System;
    using System.Configuration;
    using System.IO;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using System.Data;

    /// <summary>
    /// Trace listener, which writes to a database
    /// </summary>
    public class DbTraceListener : ElderixTraceListener
    {
        /// <summary>
        /// These parameter names must match those of the procedure created by
        /// TraceLogDbHelper.InitDatabase, because _LogToDb looks up each parameter by name.
        /// </summary>
        private const string ParamNameDate = "@Date";
        private const string ParamNameMessage = "@Message";
        private const string ParamNameSource = "@Source";
        private const string ParamNameThreadId = "@ThreadId";
        private const string ParamNameType = "@Type";
        private const string ParamNameUsername = "@Username";
        private const string StoredProcName = "sp_WriteToTraceLog";
        /// <summary>
        /// Guards the one shared _command. Its parameter values are set and then executed as a
        /// unit, so two queued inserts cannot mix each other's values.
        /// </summary>
        private readonly object _dbLockObject = new object();
        private readonly object _fileLockObject = new object();
        private SqlCommand _command;
        private SqlConnection _connection;
        private bool _disposed;
        /// <summary>
        /// Points at _LogToDb so the insert can run asynchronously through BeginInvoke and
        /// EndInvoke.
        /// </summary>
        private LogToDbDelegate _logToDb;

        public DbTraceListener(string initializeData)
            : base(null)
        {
            if (initializeData == null)
            {
                throw new ArgumentNullException(nameof(initializeData));
            }

            // Splits "key=value" pairs on ';' and keeps only pairs with exactly one '='. For
            // example, "ConnectionStringName=Logs;x=a=b" yields one entry, Logs. A repeated key
            // makes ToDictionary throw, and that exception leaves the constructor.
            var values = initializeData.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Split(new[] { '=' })).Where(x => x.Length == 2).ToDictionary(x => x[0], x => x[1]);

            ConnectionStringName = values.ContainsKey("ConnectionStringName") ? values["ConnectionStringName"] : null;

            // Init reports its own failures to the file log, so construction still succeeds when
            // the database is unreachable, and the listener is left without a command.
            Init();
        }

        public string ConnectionStringName { get; }

        /// <summary>
        /// Returning true lets System.Diagnostics call this listener from several threads without
        /// its global lock; the two lock objects cover the shared state.
        /// </summary>
        public override bool IsThreadSafe => true;

        private void _LogToDb(string message, string type, string source, int threadId)
        {
            // An empty name is stored as "<empty>" rather than passed through.
            var username = Thread.CurrentPrincipal.Identity.Name;
            if (string.IsNullOrEmpty(username))
            {
                username = "<empty>";
            }

            lock (_dbLockObject)
            {
                _command.Parameters[ParamNameDate].Value = DateTimeHelper.Now();
                _command.Parameters[ParamNameMessage].Value = message;
                _command.Parameters[ParamNameSource].Value = source;
                _command.Parameters[ParamNameType].Value = type;
                _command.Parameters[ParamNameThreadId].Value = threadId;
                _command.Parameters[ParamNameUsername].Value = username;

                // Runs the procedure inside the lock so Dispose cannot free the command while it
                // executes. An exception thrown here surfaces in the EndInvoke callback set up by
                // LogToDb.
                ExecutionHelper.Exec(_connection, () => _command.ExecuteNonQuery());
            }
        }

        protected override void Dispose(bool disposing)
        {
            // _disposed makes a second Dispose skip the release step; the base Dispose is still
            // called every time.
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_command != null)
                    {
                        // Taking the database lock waits for any insert in progress before the
                        // command is disposed.
                        lock (_dbLockObject)
                        {
                            _command.Dispose();
                            _command = null;
                        }
                    }

                    if (_connection != null)
                    {
                        _connection.Dispose();
                        _connection = null;
                    }
                }

                _disposed = true;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Catches every exception and writes it to the fallback file instead of rethrowing it.
        /// </summary>
        private void ExecuteAction(Action action)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                LogToFile(exception);
            }
        }

        private void Init()
        {
            ExecuteAction(() =>
            {
                // Assigned before the connection is created, so the delegate exists even if the
                // rest of Init throws. Later inserts then fail inside _LogToDb and are logged to
                // file.
                _logToDb = _LogToDb;

                _connection = new SqlConnection(ConfigurationManager.ConnectionStrings[ConnectionStringName].ConnectionString);
                ExecutionHelper.Exec(_connection, () =>
                {
                    // Creates the table, indexes and procedure when they are missing, before the
                    // command that calls the procedure is built.
                    var traceLogDbHelper = new TraceLogDbHelper(_connection);
                    traceLogDbHelper.InitDatabase();
                });

                _command = _connection.CreateCommand();
                _command.CommandType = CommandType.StoredProcedure;
                _command.CommandText = StoredProcName;
                // Each parameter starts as DBNull and gets a value per insert, so the command is
                // built once and reused.
                _command.Parameters.Add(new SqlParameter(ParamNameDate, DBNull.Value));
                _command.Parameters.Add(new SqlParameter(ParamNameMessage, DBNull.Value));
                _command.Parameters.Add(new SqlParameter(ParamNameSource, DBNull.Value));
                _command.Parameters.Add(new SqlParameter(ParamNameType, DBNull.Value));
                _command.Parameters.Add(new SqlParameter(ParamNameThreadId, DBNull.Value));
                _command.Parameters.Add(new SqlParameter(ParamNameUsername, DBNull.Value));
            });
        }

        private void LogToDb(string message, string type, string source, int threadId)
        {
            // Queues the insert and returns at once. The callback calls EndInvoke, which rethrows
            // any exception from _LogToDb, and ExecuteAction sends that exception to the file log.
            _logToDb.BeginInvoke(message, type, source, threadId, ar => ExecuteAction(() => _logToDb.EndInvoke(ar)), null);
        }

        private void LogToFile(Exception exception)
        {
            lock (_fileLockObject)
            {

                ExecuteActionAndIgnoreAnyExceptions(() =>
                {
                    // Writes to DbTraceListener.log in an ElderixTraceListener folder under the
                    // roaming application data folder, creating the folder if needed. Each entry
                    // starts on a new line with an invariant-culture timestamp followed by the
                    // exception text.
                    var dir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\ElderixTraceListener";
                    Directory.CreateDirectory(dir);

                    var logFilePath = Path.Combine(dir, "DbTraceListener.log");
                    File.AppendAllText(logFilePath, $"{Environment.NewLine}{DateTimeHelper.Now().ToString(System.Globalization.CultureInfo.InvariantCulture)}: {exception}");
                });
            }
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id)
        {
            TraceEvent(eventCache, source, eventType, id, string.Empty);
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            // The filter is applied before any formatting work, so a rejected event costs no
            // database call.
            if (Filter != null)
            {
                if (!Filter.ShouldTrace(eventCache, source, eventType, id, message, null, null, null))
                {
                    return;
                }
            }
            ExecuteAction(() =>
            {
                var element = GetElement(eventCache, source, eventType.ToString(), id, message, Guid.Empty);
                // The Type column gets the TraceEventType name, matching the literals that
                // TraceLogDbHelper.GetTraceLogs filters on.
                LogToDb(element.ToString(), eventType.ToString(), source, eventCache.ThreadId.ToInt());
            });
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
        {
            if (Filter != null)
            {
                if (!Filter.ShouldTrace(eventCache, source, eventType, id, format, args, null, null))
                {
                    return;
                }
            }
            ExecuteAction(() =>
            {
                // With args null, the format string is stored as is. Otherwise a bad format throws
                // inside ExecuteAction and goes to the file log instead of the caller.
                var element = GetElement(eventCache, source, eventType.ToString(), id, args == null ? format : string.Format(format, args), Guid.Empty);
                LogToDb(element.ToString(), eventType.ToString(), source, eventCache.ThreadId.ToInt());
            });
        }

        public override void TraceTransfer(TraceEventCache eventCache, string source, int id, string message, Guid relatedActivityId)
        {
            ExecuteAction(() =>
            {
                var element = GetElement(eventCache, source, null, id, message, relatedActivityId);
                // GetElement gets no type here, but the row is stored with the type Verbose.
                LogToDb(element.ToString(), TraceEventType.Verbose.ToString(), source, eventCache.ThreadId.ToInt());
            });
        }

        public override void WriteLine(string message, string category)
        {
            ExecuteAction(() =>
            {
                var element = GetElement(null, category, TraceEventType.Verbose.ToString(), -1, message, Guid.Empty);
                // The category fills both the type and source columns, and the thread id is 0.
                LogToDb(element.ToString(), category, category, 0);
            });
        }
        internal delegate void LogToDbDelegate(string message, string type, string sourceName, int threadId);
    }
}
