/*
 * Holds one subscription's settings and is built for Newtonsoft.Json round trips. The
 * parameterless constructor starts SapDatabases as an empty list, while the full constructor
 * stores every argument as given, so SapDatabases may be null there. AttachmentProvider is
 * declared as an interface, so its JSON carries a type name to restore the concrete class.
 */
using System.Collections.Generic;
using Attachments;
using Newtonsoft.Json;

namespace ServerComponent.Shared.Model
{
    /// <summary>
    /// One subscription of CRM for Outlook: the SAP server it serves and the company databases it may use.
    /// </summary>
    public class Subscription
    {
        public string ApiKey { get; set; }
        public string Username { get; set; }
        public string Name { get; set; }
        public string Product { get; set; }
        public string Server { get; set; }
        public string DatabaseServer { get; set; }
        public string SaUsername { get; set; }
        public string SaPassword { get; set; }
        public int DatabaseType { get; set; }
        public bool UseProxy { get; set; }
        public string ProxyAddress { get; set; }
        public int ProxyPort { get; set; }
        public bool DatabaseTrustedSecurity { get; set; }
        public FactoryType FactoryType { get; set; }
        public List<SapDatabaseModel> SapDatabases { get; set; }

        /// <summary>
        /// TypeNameHandling.Auto writes a $type entry whenever the runtime type differs from the
        /// declared interface, which holds for any concrete provider. Reading then builds that
        /// type. Without the entry, deserializing fails because an interface cannot be
        /// instantiated.
        /// </summary>
        [JsonProperty(TypeNameHandling = TypeNameHandling.Auto)]
        public IAttachmentProvider AttachmentProvider { get; set; }

        public Subscription(string apiKey, string username, string name, string product, string server, string databaseServer,
            string saUsername, string saPassword, int databaseType, bool useProxy, string proxyAddress, int proxyPort,
            bool databaseTrustedSecurity, FactoryType factoryType, List<SapDatabaseModel> sapDatabases, IAttachmentProvider attachmentProvider)
        {
            ApiKey = apiKey;
            Username = username;
            Name = name;
            Product = product;
            Server = server;
            DatabaseServer = databaseServer;
            SaUsername = saUsername;
            SaPassword = saPassword;
            DatabaseType = databaseType;
            UseProxy = useProxy;
            ProxyAddress = proxyAddress;
            ProxyPort = proxyPort;
            DatabaseTrustedSecurity = databaseTrustedSecurity;
            FactoryType = factoryType;
            SapDatabases = sapDatabases;
            AttachmentProvider = attachmentProvider;
        }

        public Subscription()
        {
            // Newtonsoft.Json uses this constructor when reading. With its default object creation
            // handling, it adds the JSON entries to this existing list rather than replacing the
            // list.
            SapDatabases = new List<SapDatabaseModel>();
        }

        /// <summary>The SAP database server type (BoDataServerTypes: 9 is HANA).</summary>
        public int GetDatabaseType()
        {
            return DatabaseType;
        }
    }
}
