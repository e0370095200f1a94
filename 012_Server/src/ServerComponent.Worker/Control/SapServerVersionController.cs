/*
 * Looks up the SAP server version number for an API key by reading the Version column of the SINF
 * table in the common database. Each result is cached per key in a static dictionary, so the query
 * runs at most once per key while cached. The key-based overload resolves the data layer and
 * factory type, then delegates to the overload that chooses the SQL Server or HANA query.
 */
using System;
using System.Collections.Generic;
using SBO;
using SBO.DataAccess;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Model;

namespace ServerComponent.Worker.Control
{
    public static class SapServerVersionController
    {
        private static readonly Dictionary<String, Int32> CachedVersion = new Dictionary<String, Int32>();

        public static Int32 GetSapServerVersion(String apiKey)
        {
            lock (CachedVersion)
            {
                if (CachedVersion.ContainsKey(apiKey))
                {
                    return CachedVersion[apiKey];
                }
            }

            // The database lookup runs inside this second lock, so concurrent callers for uncached
            // keys wait on each other.
            lock (CachedVersion)
            {
                var instance = DatabaseFactoryController.GetDataLayer(apiKey);
                var value = GetSapServerVersion(DatabaseFactoryController.GetFactoryType(apiKey), instance);

                // Another thread may have cached this key between the two locks; returning here
                // keeps Add from throwing on a duplicate key.
                if (CachedVersion.ContainsKey(apiKey))
                {
                    return value;
                }

                CachedVersion.Add(apiKey, value);
                return value;
            }
        }

        public static Int32 GetSapServerVersion(FactoryType factoryType, DataLayerInstance instance)
        {
            //SLOW because of server roundtrip, that's why we cache the value on the first lookup
            switch (factoryType)
            {
                case FactoryType.Sql:
                    return instance.GetValueAsInteger("SELECT Version FROM [SBO-COMMON].dbo.SINF");
                case FactoryType.Hana:
                    // HANA needs double-quoted identifiers, and the SkipParsing option is passed
                    // for this query text.
                    return instance.GetValueAsInteger("SELECT \"Version\" FROM \"SBOCOMMON\".\"SINF\"", QueryParsingOptions.SkipParsing);
                default:
                    // Any factory type other than Sql or Hana is rejected.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
