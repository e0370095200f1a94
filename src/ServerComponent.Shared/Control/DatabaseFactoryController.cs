/*
 * Builds the data layer for a database. Every public path gathers server, credentials and factory
 * type plus an optional company database. The private GetDataLayer then picks the ADO.NET provider
 * for T-SQL servers, or the HANA provider with the database as its schema. DatabaseFactory only
 * pairs a factory type with a new T-SQL connection controller.
 */
using System;
using System.Linq;
using System.Text;
using SBO.DataAccess;
using SBO.DataAccess.AdoNet;
using SBO.DataAccess.Hana;
using ServerComponent.Shared.Model;

namespace ServerComponent.Shared.Control
{
    /// <summary>
    /// Opens the data layer (MSSQL through ADO.NET, or HANA) for a subscription, a database server or a company.
    /// </summary>
    public static class DatabaseFactoryController
    {
        public static DataLayerInstance GetDataLayer(string apiKey)
        {
            var subscription = SubscriptionController.GetSubscriptionFromApiKey(apiKey);
            // The first database listed in the subscription is used; with none listed, schema is
            // null.
            var schema = subscription.SapDatabases.Select(x => x.Database).FirstOrDefault();
            return GetDataLayer(SubscriptionController.GetDatabaseInformationFromApiKey(apiKey), schema);
        }

        public static DataLayerInstance GetDataLayer(DatabaseInformation databaseInformation)
        {
            // No company database is given, so null reaches the connection-string builder or the
            // HANA schema.
            return GetDataLayer(databaseInformation, null);
        }

        public static DataLayerInstance GetDataLayer(SapConnectionInformation connectionInformation)
        {
            // The SA credentials, not the company's DI user, go into the data layer; Database
            // selects the company.
            return GetDataLayer(new DatabaseInformation(connectionInformation.SaUsername, connectionInformation.SaPassword,
                connectionInformation.DatabaseServer, connectionInformation.DatabaseTrustedSecurity, connectionInformation.FactoryType),
                connectionInformation.Database);
        }

        public static FactoryType GetFactoryType(string apiKey)
        {
            return SubscriptionController.GetSubscriptionFromApiKey(apiKey).FactoryType;
        }

        public static DatabaseFactory GetFactory(FactoryType factoryType)
        {
            return new DatabaseFactory(factoryType);
        }

        private static DataLayerInstance GetDataLayer(DatabaseInformation databaseInformation, string database)
        {
            switch (databaseInformation.FactoryType)
            {
                case FactoryType.Tsql:
                    return new DataLayerInstance(new AdoNetDataLayerProvider(Tsql.ConnectionController.CreateAdoConnectionString(databaseInformation, database)));
                case FactoryType.Hana:
                    var connectionInformation = new HanaDataLayerProviderConnectionInformation(databaseInformation.ServerUrl, database,
                        databaseInformation.Username, databaseInformation.Password);
                    // With FactoryType.Hana, the database name becomes the CurrentSchema of the
                    // HANA connection string.
                    return new DataLayerInstance(new HanaDataLayerProvider(connectionInformation, new QueryOption(QueryConversion.AlwaysFirst)));
                default:
                    // A factory type other than Tsql or Hana is rejected.
                    throw new ArgumentOutOfRangeException(nameof(databaseInformation));
            }
        }
    }

    public class DatabaseFactory
    {
        public DatabaseFactory(FactoryType factoryType)
        {
            FactoryType = factoryType;
            ConnectionController = new Tsql.ConnectionController();
        }

        public FactoryType FactoryType { get; }
        public Tsql.ConnectionController ConnectionController { get; }
    }
}
