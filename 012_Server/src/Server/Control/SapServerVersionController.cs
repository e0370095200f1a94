/*
 * Reads a server version number from the SINF table of the database behind an API key and caches
 * it per key. The key-based overload checks the cache under a lock; on a miss it resolves the data
 * layer and factory type, then calls the second overload.
 */
namespace B1Outlook.Server.Control {
   using System;
   using System.Collections.Generic;
   using B1Connector.Interface.Model;
   using B1Connector.Shared.Control;
   using SBO;
   using SBO.DataAccess;

   public static class SapServerVersionController {
      /// <summary>
      /// Maps API key to version; nothing here removes entries.
      /// </summary>
      private static readonly Dictionary<string, int> CachedVersion = new Dictionary<string, int>();

      public static int GetSapServerVersion(string apiKey) {
         // The lock also covers the database query, so concurrent first lookups for different keys
         // run one after another.
         lock(CachedVersion) {
            if (CachedVersion.ContainsKey(apiKey)) {
               return CachedVersion[apiKey];
            }
            var instance = DatabaseFactoryController.GetDataLayer(apiKey);
            var factoryType = DatabaseFactoryController.GetFactoryType(apiKey);
            var version = GetSapServerVersion(factoryType, instance);
            if (!CachedVersion.ContainsKey(apiKey)) {
               CachedVersion.Add(apiKey, version);
            }
            return version;
         }
      }

      public static int GetSapServerVersion(FactoryType factoryType, DataLayerInstance instance) {
         switch (factoryType) {
            case FactoryType.SqlServer:
                  return instance.GetValueAsInteger("SELECT Version FROM [SBO-COMMON].dbo.SINF");
            case FactoryType.Hana:
                  // Quoted identifiers keep the exact names, and the query is flagged Native.
                  return instance.GetValueAsInteger("SELECT \"Version\" FROM \"SBOCOMMON\".\"SINF\"", QueryParsingOptions.Native);
            default:
                  // Any other factory type throws, and the caller then caches nothing.
                  throw new ArgumentOutOfRangeException();
         }
      }
   }
}
