/*
 * Reads the SAP server version for an API key from the SINF table in the common database, using
 * SQL Server or HANA syntax according to the key's factory type. The result is cached per key for
 * the life of the process.
 */
namespace ServerComponent.Worker.DiApi.Control
{
    using System;
    using System.Collections.Generic;

    using SBO;
    using SBO.DataAccess;

    using ServerComponent.Shared.Control;
    using ServerComponent.Shared.Model;

    internal static class SapServerVersionController
    {
        private static readonly Dictionary<string, int> CachedVersion = new Dictionary<string, int>();

        public static int GetSapServerVersion(string apiKey)
        {
            lock (CachedVersion)
            {
                if (CachedVersion.ContainsKey(apiKey))
                {
                    return CachedVersion[apiKey];
                }
            }

            // The query runs inside the lock, so callers are serialised. Two callers that both
            // missed above may each query, and the ContainsKey check keeps the second from
            // throwing on Add.
            lock (CachedVersion)
            {
                var dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
                var version = GetSapServerVersion(DatabaseFactoryController.GetFactoryType(apiKey), dataLayer);

                if (!CachedVersion.ContainsKey(apiKey))
                {
                    CachedVersion.Add(apiKey, version);
                }

                return version;
            }
        }

        private static int GetSapServerVersion(FactoryType factoryType, DataLayerInstance instance)
        {
            switch (factoryType)
            {
                case FactoryType.Tsql:
                    return instance.GetValueAsInteger("SELECT Version FROM [SBO-COMMON].dbo.SINF", QueryParsingOptions.Mssql);
                case FactoryType.Hana:
                    return instance.GetValueAsInteger("SELECT \"Version\" FROM \"SBOCOMMON\".\"SINF\"", QueryParsingOptions.Hana);
                default:
                    // Any factory type other than Tsql or Hana throws, and nothing is cached.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
