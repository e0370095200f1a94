/*
 * Builds an SBO data-access layer for a SAP company database, choosing the provider from the
 * connection's FactoryType. T-SQL connections go through an ADO.NET connection string assembled
 * from the connection details. HANA connections go through the HANA provider's own
 * connection-information object, with upper-case query conversion.
 */
using System;
using System.Text;
using ServerComponent.Shared.Interface;
using ServerComponent.Shared.Model;

namespace ServerComponent.Worker.DiApi.Control
{
    public static class DatabaseConnectionController
    {
        /// Setup/creates connection towards database
        ///  based on connection details
        public static global::SBO.DataAccess.DataLayerInstance GetDataLayerInstance(ISapConnectionInformation connectionInformation)
        {
            switch (connectionInformation.FactoryType)
            {
                case FactoryType.Tsql:
                    return GetTSqlDataLayer(connectionInformation);

                case FactoryType.Hana:
                    return GetHanaDataLayer(connectionInformation);

                default:
                    // Any other FactoryType throws ArgumentOutOfRangeException without a parameter
                    // name.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private static global::SBO.DataAccess.DataLayerInstance GetTSqlDataLayer(ISapConnectionInformation databaseInformation)
        {
            var connectionInformation = new StringBuilder();
            // Example: server SRV, database DB and trusted security give
            // "Server=SRV;Database=DB;Trusted_Connection=True;connection timeout=30". Without
            // trusted security, user id and password pairs replace the trusted flag.
            connectionInformation.AppendFormat(@"Server={0};", databaseInformation.DatabaseServer);
            connectionInformation.AppendFormat(@"Database={0};", databaseInformation.Database);

            if (databaseInformation.DatabaseTrustedSecurity)
            {
                connectionInformation.AppendFormat(@"Trusted_Connection=True;");
            }
            else
            {
                connectionInformation.AppendFormat(@"user id={0};", databaseInformation.SaUsername);
                connectionInformation.AppendFormat(@"password={0};", databaseInformation.SaPassword);
            }

            // Despite its name, this value fills the connection timeout key, in seconds, as the
            // last pair with no trailing semicolon.
            var commandTimeout = 30; //default
            connectionInformation.AppendFormat(@"connection timeout={0}", commandTimeout);

            var providerConnectionInformation = new global::SBO.DataAccess.AdoNet.AdoNetDataLayerProvider(connectionInformation.ToString());
            var result = new global::SBO.DataAccess.DataLayerInstance(providerConnectionInformation);

            return result;
        }

        private static global::SBO.DataAccess.DataLayerInstance GetHanaDataLayer(ISapConnectionInformation databaseInformation)
        {
            // Server, database, user and password are passed separately. There is no
            // trusted-security branch for HANA, so DatabaseTrustedSecurity has no effect here.
            var providerConnectionInformation = new global::SBO.DataAccess.Hana.HanaDataLayerProviderConnectionInformation(
                        databaseInformation.DatabaseServer, databaseInformation.Database,
                         databaseInformation.SaUsername, databaseInformation.SaPassword);

            var queryOption = new global::SBO.DataAccess.Hana.QueryOption(global::SBO.DataAccess.Hana.QueryConversion.Upper);

            var result = new global::SBO.DataAccess.DataLayerInstance(new global::SBO.DataAccess.Hana.HanaDataLayerProvider(providerConnectionInformation, queryOption, null));
            return result;
        }
    }
}
