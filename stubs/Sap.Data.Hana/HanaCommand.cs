// Stand-in for SAP's HANA ADO.NET provider (Sap.Data.Hana), over PostgreSQL: only the members that
// SBO.DataAccess calls. The HANA SQL is bridged to PostgreSQL (PostgreSqlBridge) and run by Npgsql.
using System;
using Npgsql;
using NpgsqlTypes;

namespace Sap.Data.Hana
{
    public sealed class HanaCommand : IDisposable
    {
        public HanaCommand(string commandText, HanaConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public string CommandText { get; set; }

        public HanaConnection Connection { get; set; }

        public HanaParameterCollection Parameters { get; } = new HanaParameterCollection();

        public HanaDataReader ExecuteReader()
        {
            return Run(command => new HanaDataReader(command.ExecuteReader(), command));
        }

        public int ExecuteNonQuery()
        {
            return Run(command =>
            {
                using (command)
                {
                    return command.ExecuteNonQuery();
                }
            });
        }

        public void Dispose()
        {
        }

        // A statement that PostgreSQL refuses for mixing strings and numbers (42804: CASE or UNION types cannot be
        // matched, 42883: no such operator) runs again with the refused UNION column's quoted numbers as numbers, or
        // once more with its CASEs as text, as HANA would convert them.
        private T Run<T>(Func<NpgsqlCommand, T> run, string sql = null)
        {
            sql = sql ?? CommandText;
            var retried = sql;
            try
            {
                return run(CreateNpgsqlCommand(sql));
            }
            catch (PostgresException exception) when (exception.SqlState == "42804" && exception.Position > 0 && exception.Statement != null &&
                                                      (retried = PostgreSqlBridge.UnionColumnAsNumbers(sql, exception.Statement.SQL, exception.Position)) != sql)
            {
                return Run(run, retried);
            }
            catch (PostgresException exception) when ((exception.SqlState == "42804" || exception.SqlState == "42883") &&
                                                      PostgreSqlBridge.CaseAsText(sql) != sql)
            {
                return run(CreateNpgsqlCommand(PostgreSqlBridge.CaseAsText(sql)));
            }
        }

        private NpgsqlCommand CreateNpgsqlCommand(string sql)
        {
            var command = new NpgsqlCommand(PostgreSqlBridge.ToPostgreSql(sql), Connection.NpgsqlConnection);

            for (var i = 0; i < Parameters.Count; i++)
            {
                var value = Parameters[i].Value ?? DBNull.Value;
                var parameter = new NpgsqlParameter("p" + (i + 1), value);

                // HANA converts a string to the type the SQL needs there; PostgreSQL does so for a value of unknown type.
                if (value is string)
                {
                    parameter.NpgsqlDbType = NpgsqlDbType.Unknown;
                }

                command.Parameters.Add(parameter);
            }

            return command;
        }
    }
}
