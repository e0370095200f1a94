// Stand-in for SAP's HANA ADO.NET provider (Sap.Data.Hana), over PostgreSQL: only the members that
// SBO.DataAccess calls. The HANA connection string is turned into an Npgsql one.
using System;
using System.Data.Common;
using Npgsql;

namespace Sap.Data.Hana
{
    /// <summary>
    /// A connection to "HANA". Server=host[:port] (port 5432 when none), UserID, Password, CurrentSchema
    /// (the PostgreSQL search path, then public for the HANA functions) and databaseName (the PostgreSQL
    /// database; the user name when none, as Npgsql does).
    /// </summary>
    public sealed class HanaConnection : IDisposable
    {
        public HanaConnection(string connectionString)
        {
            ConnectionString = connectionString;
            NpgsqlConnection = new NpgsqlConnection(ToPostgreSqlConnectionString(connectionString));
        }

        public string ConnectionString { get; }

        internal NpgsqlConnection NpgsqlConnection { get; }

        public void Open()
        {
            NpgsqlConnection.Open();
        }

        public void Close()
        {
            NpgsqlConnection.Close();
        }

        public void Dispose()
        {
            NpgsqlConnection.Dispose();
        }

        private static string ToPostgreSqlConnectionString(string connectionString)
        {
            var hana = new DbConnectionStringBuilder { ConnectionString = connectionString };
            var postgreSql = new NpgsqlConnectionStringBuilder { Port = 5432 };

            foreach (string key in hana.Keys)
            {
                var value = Convert.ToString(hana[key]);

                switch (key.ToLowerInvariant())
                {
                    case "server":
                        var colon = value.LastIndexOf(':');
                        postgreSql.Host = colon < 0 ? value : value.Substring(0, colon);
                        if (colon >= 0)
                        {
                            postgreSql.Port = int.Parse(value.Substring(colon + 1));
                        }

                        break;
                    case "userid":
                    case "user id":
                    case "uid":
                        postgreSql.Username = value;
                        break;
                    case "password":
                    case "pwd":
                        postgreSql.Password = value;
                        break;
                    case "currentschema":
                        postgreSql.SearchPath = "\"" + value.Replace("\"", "\"\"") + "\", public";
                        break;
                    case "databasename":
                        postgreSql.Database = value;
                        break;
                }
            }

            return postgreSql.ToString();
        }
    }
}
