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
        /// Tsql factory
        /// </summary>
        [EnumMember]
        Tsql = 1,
        /// <summary>
        /// Hana factory
        /// </summary>
        [EnumMember]
        Hana = 2
    }
}
