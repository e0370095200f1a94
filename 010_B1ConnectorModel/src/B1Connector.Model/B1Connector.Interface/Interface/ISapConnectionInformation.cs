using ServerComponent.Shared.Model;

namespace ServerComponent.Shared.Interface
{
    /// <summary>
    /// Holds two credential sets, the SAP system administrator and the database user, plus server
    /// and license addresses. FactoryType chooses the DiApi factory, and None marks information
    /// sent without database access.
    /// </summary>
    public interface ISapConnectionInformation
    {
        /// <summary>
        /// Server name
        /// </summary>
        string DatabaseServer { get; set; }

        /// <summary>
        /// Address of the SAP license server under the specified form: Machine:Port (license.example:30000)
        /// </summary>
        string LicenseServer { get; set; }

        /// <summary>
        /// SAP system administrator user name
        /// </summary>
        string SaUsername { get; set; }

        /// <summary>
        /// SAP system administrator password
        /// </summary>
        string SaPassword { get; set; }

        /// <summary>
        /// Sap type of database (0 = dst_MSSQL2016, ...)
        /// </summary>
        int DatabaseType { get; set; }

        /// <summary>
        /// Boolean that allows to connect with Microsoft SQL trusted security to connect to SQL Server
        /// </summary>
        bool DatabaseTrustedSecurity { get; set; }

        /// <summary>
        /// Name of the T-SQL database
        /// </summary>
        string Database { get; set; }

        /// <summary>
        /// SAP database user name
        /// </summary>
        string Username { get; set; }

        /// <summary>
        /// SAP database password
        /// </summary>
        string Password { get; set; }

        /// <summary>
        /// Factory type to be used by the DiApi
        /// </summary>
        FactoryType FactoryType { get; set; }

    }
}
