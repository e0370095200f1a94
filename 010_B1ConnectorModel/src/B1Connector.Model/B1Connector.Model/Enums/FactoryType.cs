using System;
using System.Runtime.Serialization;

namespace ServerComponent.Shared.Model
{
    /// <summary>
    /// Type enum list of the ERP diapi factory
    /// </summary>
    [DataContract]
    public enum FactoryType
    {
        /// <summary>
        /// No factory: an empty SapConnectionInformation, sent for DI calls without database access
        /// </summary>
        [EnumMember]
        None = 0,
        /// <summary>
        /// Tsql factory
        /// </summary>
        [EnumMember]
        Tsql = 1,
        /// <summary>
        /// Hana factory
        /// </summary>
        [EnumMember]
        Hana = 2,
        /// <summary>
        /// Aliases share the values of Tsql or Hana, so they compare equal. Having no EnumMember,
        /// they never appear in the data contract, only None, Tsql and Hana do.
        /// </summary>
        MSSQL = Tsql,
        MsSql = Tsql,
        Mssql = Tsql,
        MsSql2012 = Tsql,
        Sql = Tsql,
        SqlServer2012 = Tsql,
        Sap = Tsql,
        Hana2012 = Hana,
        SapHana = Hana,
    }
}
