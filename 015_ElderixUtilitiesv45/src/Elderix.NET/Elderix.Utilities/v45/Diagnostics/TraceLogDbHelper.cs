/*
 * Creates and queries the SQL Server TraceLog table that DbTraceListener writes to. InitDatabase
 * installs the table, two indexes and the insert procedure. GetTraceLog and GetTraceLogs share one
 * SELECT template and one row mapper. The queries run through ExecutionHelper.Exec with the
 * connection given at construction. InitDatabase is not wrapped that way, so its caller runs it
 * inside such a call. Column positions in the template and in the mapper must stay in step,
 * because rows are read by index.
 */
namespace Elderix.Utilities.v45.Diagnostics
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.SqlClient;
    using System.Text;
    using Elderix.Utilities.ADO;

    public class TraceLogDbHelper
    {
        /// <summary>
        /// The number of seconds allowed for the listing query, which evaluates XML expressions for
        /// each row.
        /// </summary>
        private const int GetTraceLogsCommandTimeOut = 120;
        /// <summary>
        /// {0} receives the TOP count. CROSS APPLY over /TraceLog/Message yields one row per
        /// Message node, so a row whose XML lacks that node is not returned. TextMessage prefers
        /// the exception message and falls back to the whole Message text.
        /// </summary>
        private const string GetTraceLogSql = @"
SELECT TOP {0} T.Id,
Tbl.Msg.query('//Message/Error/ErrorId').value('(//Message/Error/ErrorId)[1]', 'varchar(max)') ErrorId,
T.Date, T.Source, T.Type,
COALESCE(
	Tbl.Msg.query('//Message/Exception/Message').value('(Message)[1]', 'varchar(max)'),
	Tbl.Msg.value('(//Message)[1]', 'varchar(max)')) AS TextMessage,
T.Message, T.ThreadId, T.Username
FROM TraceLog T
CROSS APPLY Message.nodes('/TraceLog/Message') as Tbl(Msg)";
        private readonly DbConnection _connection;

        public TraceLogDbHelper(DbConnection connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException(nameof(connection));
            }

            _connection = connection;
        }

        public TraceLog GetTraceLog(int id)
        {
            TraceLog traceLog = null;
            ExecutionHelper.Exec(_connection, () =>
            {
                var command = _connection.CreateCommand();

                // Uses TOP 1 with the id filter. When nothing matches, traceLog stays null and
                // null is returned.
                command.CommandText = $"{string.Format(GetTraceLogSql, 1)} WHERE Id = @Id";
                command.Parameters.Add(new SqlParameter("@Id", id));

                // SequentialAccess requires columns to be read in ascending order, which the
                // mapper does.
                using (var reader = command.ExecuteReader(CommandBehavior.SequentialAccess))
                {
                    if (reader.Read())
                    {
                        traceLog = GetTraceLog(reader);
                    }
                }
            });

            return traceLog;
        }

        public List<TraceLog> GetTraceLogs(TraceLogsGetOptions options)
        {
            if (options == null)
            {
                throw new ArgumentNullException(nameof(options));
            }

            var traceLogs = new List<TraceLog>();

            ExecutionHelper.Exec(_connection, () =>
            {
                var command = _connection.CreateCommand();
                command.CommandTimeout = GetTraceLogsCommandTimeOut;

                var sqlBuilder = new StringBuilder();
                // Limit goes straight into TOP, and the ORDER BY below makes those rows the newest
                // ones. A Limit of 0 returns no rows.
                sqlBuilder.AppendLine(string.Format(GetTraceLogSql, options.Limit));
                // An always-true condition, so each optional filter can begin with AND.
                sqlBuilder.AppendLine("WHERE 0 = 0");

                if (options.ExcludeErrors)
                {
                    // These Type literals match the TraceEventType names as DbTraceListener stores
                    // them.
                    sqlBuilder.AppendLine("AND Type <> 'Error'");
                }

                if (options.ExcludeInformation)
                {
                    sqlBuilder.AppendLine("AND Type <> 'Information'");
                }

                if (options.ExcludeVerbose)
                {
                    sqlBuilder.AppendLine("AND Type <> 'Verbose'");
                }

                if (options.ExcludeWarnings)
                {
                    sqlBuilder.AppendLine("AND Type <> 'Warning'");
                }

                if (options.FromDate.HasValue)
                {
                    sqlBuilder.AppendLine("AND @From <= Date");
                    command.Parameters.Add(new SqlParameter("@From", options.FromDate.Value.EnsureSqlSafeDateTime()));
                }

                if (options.Message != null)
                {
                    // Repeats the TextMessage expression because a WHERE clause cannot refer to a
                    // SELECT alias. The pattern is passed as given, so callers add their own %
                    // wildcards.
                    sqlBuilder.AppendLine("AND COALESCE(Tbl.Msg.query('//Message/Exception/Message').value('(Message)[1]', 'varchar(max)'), Tbl.Msg.value('(//Message)[1]', 'varchar(max)')) LIKE @Message");
                    command.Parameters.Add(new SqlParameter("@Message", options.Message));
                }

                if (options.ToDate.HasValue)
                {
                    // A date at exactly midnight is taken as a whole day, so the exclusive bound
                    // moves to midnight of the next day. A ToDate that has a time keeps the bound
                    // at that instant.
                    if (options.ToDate.Value.TimeOfDay.Ticks == 0)
                    {
                        sqlBuilder.AppendLine("AND Date < @To");
                        command.Parameters.Add(new SqlParameter("@To", options.ToDate.Value.EnsureSqlSafeDateTime().AddDays(1)));
                    }
                    else
                    {
                        sqlBuilder.AppendLine("AND Date < @To");
                        command.Parameters.Add(new SqlParameter("@To", options.ToDate.Value.EnsureSqlSafeDateTime()));
                    }
                }

                if (options.Username != null)
                {
                    // No wildcards are added, so a pattern without % or _ matches the name as a
                    // whole.
                    sqlBuilder.AppendLine("AND Username LIKE @Username");
                    command.Parameters.Add(new SqlParameter("@Username", options.Username));
                }

                sqlBuilder.AppendLine("ORDER BY Id DESC");
                command.CommandText = sqlBuilder.ToString();

                using (var reader = command.ExecuteReader(CommandBehavior.SequentialAccess))
                {
                    while (reader.Read())
                    {
                        traceLogs.Add(GetTraceLog(reader));
                    }
                }
            });

            return traceLogs;
        }

        public void InitDatabase()
        {
            // Each step checks the catalog first, so running this again on an existing database
            // changes nothing. The table must exist before its indexes are created.
            var command = _connection.CreateCommand();
            command.CommandText = @"
IF NOT EXISTS (SELECT * FROM sys.tables WHERE name = 'TraceLog')
BEGIN
    CREATE TABLE dbo.TraceLog(
    		Id BIGINT Identity(1,1) NOT NULL,
	    	Message XML NOT NULL DEFAULT ('<empty>'),
		    Type NVARCHAR(20) NOT NULL DEFAULT ('Verbose'),
    		Source NVARCHAR(200) NOT NULL DEFAULT ('<empty>'),
	    	Date DATETIME NOT NULL DEFAULT (GETDATE()),
            ThreadId INT NOT NULL DEFAULT (-1),
            Username NVARCHAR(20) NOT NULL DEFAULT ('<unkown>')
    	PRIMARY KEY CLUSTERED
	    (
    		Id ASC
    	)
    )
END";
            command.ExecuteNonQuery();

            command.CommandText = @"
IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_TraceLog_Date')
BEGIN
    CREATE NONCLUSTERED INDEX IX_TraceLog_Date on dbo.TraceLog
    (
	    Date ASC
    )
END";
            command.ExecuteNonQuery();

            command.CommandText = @"
IF NOT EXISTS (SELECT * FROM sys.indexes WHERE name = 'IX_TraceLog_Type')
BEGIN
    CREATE NONCLUSTERED INDEX IX_TraceLog_Type on dbo.TraceLog
    (
	    Type ASC
    )
END";
            command.ExecuteNonQuery();

            // CREATE PROC has to be the only statement in its batch, so it is wrapped in EXEC to
            // sit inside the IF. Its parameter names match DbTraceListener's constants.
            command.CommandText = @"
IF NOT EXISTS (SELECT * FROM sys.objects WHERE object_id = object_id(N'[dbo].sp_WriteToTraceLog') AND type in (N'p', N'pc'))
BEGIN
	EXEC('CREATE PROC dbo.sp_WriteToTraceLog @Message xml = NULL, @Type NVARCHAR(100) = ''Verbose'', @Source NVARCHAR(200) = NULL, @Date DATETIME, @ThreadId INT = -1, @Username NVARCHAR(20) = ''<none>'' AS INSERT TraceLog (Message, Type, Source, Date, ThreadId, Username) VALUES (@Message, @Type, @Source, @Date, @ThreadId, @Username)')
END";
            command.ExecuteNonQuery();
        }

        private static TraceLog GetTraceLog(IDataRecord reader)
        {
            var traceLog = new TraceLog();
            // The indexes follow the SELECT order: Id, ErrorId, Date, Source, Type, TextMessage,
            // Message, ThreadId, Username.
            traceLog.Id = reader.GetValue<int>(0);
            traceLog.ErrorId = reader.GetValue<string>(1);
            traceLog.Date = reader.GetValue<DateTime>(2);
            traceLog.Source = reader.GetValue<string>(3);
            traceLog.Type = reader.GetValue<string>(4);
            traceLog.TextMessage = reader.GetValue<string>(5);
            traceLog.Message = reader.GetValue<string>(6);
            traceLog.ThreadId = reader.GetValue<int>(7);
            traceLog.Username = reader.GetValue<string>(8);

            return traceLog;
        }
    }
}
