/*
 * Keeps the saved subscriptions, keyed by ApiKey, in memory after the first read of the JSON file,
 * and builds connection details from them. The cached dictionary itself is handed out, so
 * AddOrUpdateSubscriptionAndSave changes what every caller sees and then writes the whole
 * dictionary back. Lookups that find no subscription or database throw a ServerException carrying
 * an error code. ClearCache makes the next call read the file again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Attachments;
using Connector.Web.Shared.Model;
using ServerComponent.Shared.Model;

namespace ServerComponent.Shared.Control
{
    /// <summary>
    /// The subscriptions the wizard saved (a JSON file), by ApiKey.
    /// </summary>
    public static class SubscriptionController
    {
        public const string SubscriptionFileName = "CRMFO_SUBSCRIPTIONS.json";

        /// <summary>
        /// Guards loading, changing and clearing the cache; callers reading the returned dictionary
        /// do so outside the lock.
        /// </summary>
        private static readonly object Lock = new object();
        private static Dictionary<string, Subscription> _cache;

        public static bool DoesSubscriptionCollectionFileExist()
        {
            return File.Exists(SettingsFile.GetPath(SubscriptionFileName));
        }

        public static Dictionary<string, Subscription> GetSubscriptionCollection()
        {
            lock (Lock)
            {
                return _cache ?? (_cache = SettingsFile.Read<Dictionary<string, Subscription>>(SubscriptionFileName));
            }
        }

        public static bool DoesSubscriptionApiKeyExist(string apiKey)
        {
            // A null key reads as absent, since passing null to the dictionary would throw.
            return apiKey != null && GetSubscriptionCollection().ContainsKey(apiKey);
        }

        public static Subscription GetSubscriptionFromApiKey(string apiKey)
        {
            Subscription subscription;
            // A null key or an unknown key both end in the BOYX_SUBSCRIPTION error.
            if (apiKey == null || !GetSubscriptionCollection().TryGetValue(apiKey, out subscription))
            {
                throw new ServerException("No subscription was found for the ApiKey '" + apiKey + "'", "BOYX_SUBSCRIPTION", string.Empty);
            }
            return subscription;
        }

        public static void AddOrUpdateSubscriptionAndSave(string apiKey, Subscription subscription)
        {
            lock (Lock)
            {
                // The lock is re-entered here, which a monitor lock allows, so loading and writing
                // happen under one hold.
                var subscriptions = GetSubscriptionCollection();
                subscriptions[apiKey] = subscription;
                SettingsFile.Write(SubscriptionFileName, subscriptions);
            }
        }

        public static void ClearCache()
        {
            lock (Lock)
            {
                _cache = null;
            }
        }

        public static DatabaseInformation GetDatabaseInformationFromApiKey(string apiKey)
        {
            var subscription = GetSubscriptionFromApiKey(apiKey);
            return new DatabaseInformation(subscription.SaUsername, subscription.SaPassword, subscription.DatabaseServer,
                subscription.DatabaseTrustedSecurity, subscription.FactoryType);
        }

        public static IAttachmentProvider GetAttachmentProviderInformationFromApiKey(string apiKey)
        {
            return GetSubscriptionFromApiKey(apiKey).AttachmentProvider;
        }

        public static SapConnectionInformation GetConnectionInformationFromRequestAndDatabase(HeaderPacket headerPacket, string database)
        {
            return GetConnectionInformationFromApiKeyAndDatabase(headerPacket.ApiKey, database);
        }

        /// <summary>The company's connection, as the given DI API user.</summary>
        public static SapConnectionInformation GetConnectionInformationFromUserAndDatabase(string username, string password, string database, string apiKey)
        {
            // A new SapConnectionInformation is built on each call, so replacing its user and
            // password changes no shared data.
            var connectionInformation = GetConnectionInformationFromApiKeyAndDatabase(apiKey, database);
            connectionInformation.Username = username;
            connectionInformation.Password = password;
            return connectionInformation;
        }

        public static SapConnectionInformation GetConnectionInformationFromApiKeyAndDatabase(string apiKey, string database)
        {
            var subscription = GetSubscriptionFromApiKey(apiKey);
            // The name is matched without regard to case, and the stored spelling goes into the
            // connection: "sbodemo" finds and uses "SBODEMO".
            var sapDatabase = subscription.SapDatabases.FirstOrDefault(x => string.Equals(x.Database, database, StringComparison.OrdinalIgnoreCase));
            if (sapDatabase == null)
            {
                throw new ServerException("The database '" + database + "' is not part of the subscription '" + subscription.Name + "'", "BOYX_DATABASE", database);
            }
            // Server, SA credentials, database type and factory type come from the subscription;
            // the database name and its user and password come from the matched entry.
            return new SapConnectionInformation(subscription.DatabaseServer, string.Empty, subscription.SaUsername, subscription.SaPassword,
                subscription.DatabaseType, subscription.DatabaseTrustedSecurity, sapDatabase.Database, sapDatabase.Username,
                sapDatabase.Password, subscription.FactoryType);
        }
    }
}
