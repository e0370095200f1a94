using System;
using System.Runtime.Serialization;
using ServerComponent.Shared.Interface;

namespace ServerComponent.Shared.Model
{
    /// <summary>
    /// Sap connection information allowing to connect to SAP Business One DiApi with or withour trusted security
    /// </summary>
    [Serializable]
    [DataContract]
    public class SapConnectionInformation : ISapConnectionInformation
    {
        /// <summary>
        /// Server name
        /// </summary>
        [DataMember]
        public String DatabaseServer { get; set; }

        /// <summary>
        /// Address of the SAP license server under the specified form: Machine:Port (license.example:30000)
        /// </summary>
        [DataMember]
        public String LicenseServer { get; set; }

        /// <summary>
        /// SAP system administrator user name
        /// </summary>
        [DataMember]
        public String SaUsername { get; set; }

        /// <summary>
        /// SAP system administrator password
        /// </summary>
        [DataMember]
        public String SaPassword { get; set; }

        /// <summary>
        /// Sap type of database (0 = dst_MSSQL2016, ...)
        /// </summary>
        [DataMember]
        public Int32 DatabaseType { get; set; }

        /// <summary>
        /// Boolean that allows to connect with Microsoft SQL trusted security to connect to SQL Server
        /// </summary>
        [DataMember]
        public Boolean DatabaseTrustedSecurity { get; set; }

        /// <summary>
        /// Name of the T-SQL database
        /// </summary>
        [DataMember]
        public String Database { get; set; }

        /// <summary>
        /// SAP database user name
        /// </summary>
        [DataMember]
        public String Username { get; set; }

        /// <summary>
        /// SAP database password
        /// </summary>
        [DataMember]
        public String Password { get; set; }

        /// <summary>
        /// Factory type to be used by the DiApi
        /// </summary>
        [DataMember]
        public FactoryType FactoryType { get; set; }

        /// <summary>
        /// Constructor of the SapConnectionInformation
        /// </summary>
        /// <param name="databaseServer">Server name</param>
        /// <param name="licenseServer">Address of the SAP license server under the specified form: Machine:Port (license.example:30000)</param>
        /// <param name="saUsername">SAP system administrator user name</param>
        /// <param name="saPassword">SAP system administrator password</param>
        /// <param name="databaseType">Sap type of database (0 = dst_MSSQL2016, ...</param>
        /// <param name="databaseTrustedSecurity">Boolean that allows to connect with Microsoft SQL trusted security to connect to SQL Server</param>
        /// <param name="database">Name of the T-SQL database</param>
        /// <param name="username">SAP database user name</param>
        /// <param name="password">SAP database password</param>
        /// <param name="factoryType">Factory type to be used by the DiApi</param>
        public SapConnectionInformation(String databaseServer, String licenseServer, String saUsername, String saPassword, int databaseType, Boolean databaseTrustedSecurity, String database, String username, String password, FactoryType factoryType)
        {
            // Values are stored exactly as given, with no checks, so null names or passwords pass
            // through. The caller decides which set of credentials applies.
            // DatabaseTrustedSecurity selects SQL Server trusted security, and FactoryType selects
            // between the Tsql and Hana factories.
            DatabaseServer = databaseServer;
            LicenseServer = licenseServer;
            SaUsername = saUsername;
            SaPassword = saPassword;
            DatabaseType = databaseType;
            DatabaseTrustedSecurity = databaseTrustedSecurity;
            Database = database;
            Username = username;
            Password = password;
            FactoryType = factoryType;
        }

        /// <summary>
        /// Leaves every property at its default: strings null, DatabaseType 0,
        /// DatabaseTrustedSecurity false and FactoryType None. This matches the empty information
        /// that FactoryType.None describes for DI calls made without database access. It also
        /// allows building the object with an object initializer instead of the ten-argument
        /// constructor.
        /// </summary>
        public SapConnectionInformation()
        {
        }
    }
}
