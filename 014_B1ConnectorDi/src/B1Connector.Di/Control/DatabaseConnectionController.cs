/*
 * Builds a data layer instance for one database, choosing by the connection's factory type between
 * an ADO.NET provider given a SQL Server connection string and a HANA provider given server,
 * database and credentials. Callers use only GetDataLayerInstance, and both builders read the same
 * connection information and keep no state.
 */
using System;
using System.Text;
using B1Connector.Interface.Interface;
using SBO.DataAccess;
using SBO.DataAccess.AdoNet;
using SBO.DataAccess.Hana;

namespace B1Connector.Di.Control {
    public static class DatabaseConnectionController {
        public static DataLayerInstance GetDataLayerInstance(ISapConnectionInformation connectionInformation) {
            switch (connectionInformation.FactoryType) {
                case B1Connector.Interface.Model.FactoryType.MsSql:
                    return GetTSqlDataLayer(connectionInformation);
                case B1Connector.Interface.Model.FactoryType.Hana:
                    return GetHanaDataLayer(connectionInformation);
                default:
                    // Any factory type other than MsSql or Hana throws, so a new type needs its
                    // own case here.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private static DataLayerInstance GetTSqlDataLayer(ISapConnectionInformation databaseInformation) {
            var connection = new StringBuilder();
            // With server "srv", database "db" and trusted security, the result is
            // "Server=srv;Database=db;Trusted_Connection=True;connection timeout=30".
            connection.AppendFormat("Server={0};", databaseInformation.DatabaseServer);
            connection.AppendFormat("Database={0};", databaseInformation.Database);
            // With trusted security the SA username and password are left out of the string.
            if (databaseInformation.DatabaseTrustedSecurity) {
                connection.AppendFormat("Trusted_Connection=True;");
            }
            else {
                connection.AppendFormat("user id={0};", databaseInformation.SaUsername);
                connection.AppendFormat("password={0};", databaseInformation.SaPassword);
            }

            connection.AppendFormat("connection timeout={0}", 30);

            return new DataLayerInstance(new AdoNetDataLayerProvider(connection.ToString()));
        }

        private static DataLayerInstance GetHanaDataLayer(ISapConnectionInformation databaseInformation) {
            var connectionInfo =
                new HanaDataLayerProviderConnectionInformation(databaseInformation.DatabaseServer,
                                                               databaseInformation.Database,
                                                               databaseInformation.SaUsername,
                                                               databaseInformation.SaPassword);
            // Only the HANA provider gets a query option; the SQL Server path passes none.
            var queryOption = new QueryOption(QueryConversion.AlwaysFirst);
            return new DataLayerInstance(new HanaDataLayerProvider(connectionInfo, queryOption));
        }
    }
}
