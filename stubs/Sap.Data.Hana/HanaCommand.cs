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
            var command = CreateNpgsqlCommand();
            return new HanaDataReader(command.ExecuteReader(), command);
        }

        public int ExecuteNonQuery()
        {
            using (var command = CreateNpgsqlCommand())
            {
                return command.ExecuteNonQuery();
            }
        }

        public void Dispose()
        {
        }

        private NpgsqlCommand CreateNpgsqlCommand()
        {
            var command = new NpgsqlCommand(PostgreSqlBridge.ToPostgreSql(CommandText), Connection.NpgsqlConnection);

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
