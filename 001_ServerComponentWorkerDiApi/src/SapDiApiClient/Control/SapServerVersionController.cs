/*
 * Reads the server version number for a subscription from the common database and caches it per
 * API key for the life of the process.
 */
using System;
using System.Collections.Generic;
using SBO;
using SBO.DataAccess;
using B1Connector.Interface.Model;
using B1Connector.Shared.Control;

namespace B1Connector.DiApiWorkerClient.Control
{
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
            // The second lock covers the query. Two callers that both missed may each query, and
            // the ContainsKey check keeps Dictionary.Add from throwing on the second.
            lock (CachedVersion)
            {
                DataLayerInstance dataLayer = DatabaseFactoryController.GetDataLayer(apiKey);
                int version = GetSapServerVersion(DatabaseFactoryController.GetFactoryType(apiKey), dataLayer);
                if (!CachedVersion.ContainsKey(apiKey))
                {
                    CachedVersion.Add(apiKey, version);
                }
                return version;
            }
        }

        private static int GetSapServerVersion(FactoryType factoryType, DataLayerInstance instance)
        {
            // The query text and parsing option depend on the database factory type; any other
            // type throws ArgumentOutOfRangeException.
            switch (factoryType)
            {
                case FactoryType.PervasiveSqlManaged:
                    return instance.GetValueAsInteger("SELECT Version FROM [SBO-COMMON].dbo.SINF", QueryParsingOptions.Pervasive);
                case FactoryType.MicrosoftSql:
                    return instance.GetValueAsInteger("SELECT \"Version\" FROM \"SBOCOMMON\".\"SINF\"", QueryParsingOptions.Microsoft);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
