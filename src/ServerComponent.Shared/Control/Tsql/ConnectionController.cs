/*
 * Builds ADO.NET connection strings from a DatabaseInformation, maps the server's reported product
 * version to a SapServerTypes value, and tests whether the server answers.
 * CreateAdoConnectionString only formats text and opens nothing. GetMsSqlDatabaseVersion and
 * CanConnectToDatabase both query through the data layer that DatabaseFactoryController returns
 * for the same DatabaseInformation, so they need the server to be reachable with those
 * credentials.
 */
using System;
using System.Text;
using ServerComponent.Shared.Model;

namespace ServerComponent.Shared.Control.Tsql
{
    /// <summary>
    /// Connections to the SAP database server: the MSSQL connection string, the MSSQL version, a connection test.
    /// </summary>
    public class ConnectionController
    {
        public static string CreateAdoConnectionString(DatabaseInformation databaseInformation, string database = null)
        {
            var connection = new StringBuilder();
            connection.AppendFormat("Server={0};", databaseInformation.ServerUrl);
            // With no database given, the string has no Database= part, so SQL Server uses the
            // login's default database.
            if (!string.IsNullOrEmpty(database))
            {
                connection.AppendFormat("Database={0};", database);
            }
            // Integrated security takes precedence: when it is set, Username and Password are not
            // written at all.
            if (databaseInformation.IntegratedSecurity)
            {
                connection.AppendFormat("Trusted_Connection=True;");
            }
            else
            {
                connection.AppendFormat("user id={0};", databaseInformation.Username);
                connection.AppendFormat("password={0};", databaseInformation.Password);
            }
            // Example: server "sql01", database "Demo", SQL login "user1"/"pw" gives
            // "Server=sql01;Database=Demo;user id=user1;password=pw;connection timeout=30".
            connection.AppendFormat("connection timeout={0}", 30);
            return connection.ToString();
        }

        /// <summary>The SAP server type that matches the MSSQL server's major version.</summary>
        public static MsSqlDatabaseVersion GetMsSqlDatabaseVersion(DatabaseInformation databaseInformation)
        {
            var version = DatabaseFactoryController.GetDataLayer(databaseInformation)
                .GetValueAsString("SELECT CAST(SERVERPROPERTY('ProductVersion') AS NVARCHAR(128))", SBO.QueryParsingOptions.SkipParsing);
            int major;
            // ProductVersion looks like "13.0.5026.0", so the first part "13" selects MSSQL 2016.
            // A first part that is not a number leaves major at 0. "15.0.2000.5" gives 15. Both
            // fall to default, which keeps the full string, as in "MSSQL 15.0.2000.5".
            int.TryParse(version.Split('.')[0], out major);
            switch (major)
            {
                case 9:
                    return new MsSqlDatabaseVersion(SapServerTypes.DstMssql2005, "MSSQL 2005");
                case 10:
                    return new MsSqlDatabaseVersion(SapServerTypes.DstMssql2008, "MSSQL 2008");
                case 11:
                    return new MsSqlDatabaseVersion(SapServerTypes.DstMssql2012, "MSSQL 2012");
                case 12:
                    return new MsSqlDatabaseVersion(SapServerTypes.DstMssql2014, "MSSQL 2014");
                case 13:
                    return new MsSqlDatabaseVersion(SapServerTypes.DstMssql2016, "MSSQL 2016");
                case 14:
                    return new MsSqlDatabaseVersion(SapServerTypes.DstMssql2017, "MSSQL 2017");
                default:
                    return new MsSqlDatabaseVersion(SapServerTypes.Unknown, "MSSQL " + version);
            }
        }

        /// <summary>
        /// Runs SELECT 1 and reports the outcome as a bool instead of throwing. Any exception,
        /// including one raised while getting the data layer, is handed back through exception with
        /// false. On success exception stays null.
        /// </summary>
        public bool CanConnectToDatabase(DatabaseInformation databaseInformation, out Exception exception)
        {
            exception = null;
            try
            {
                DatabaseFactoryController.GetDataLayer(databaseInformation).GetValueAsInteger("SELECT 1");
                return true;
            }
            catch (Exception ex)
            {
                exception = ex;
                return false;
            }
        }
    }
}
