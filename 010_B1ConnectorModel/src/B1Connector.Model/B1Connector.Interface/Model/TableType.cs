using System;

namespace B1Connector.Interface.Model
{
    /// <summary>
    /// Table type matching SapB1 user defined tables
    /// </summary>
    [Serializable]
    public enum TableType
    {
        /// <summary>
        /// Starts at 1, so default(TableType), which is 0, names no member.
        /// </summary>
        NoObject = 1,
        MasterData = 2,
        MasterDataLines = 3,
        Document = 4,
        DocumentLines = 5,
    }
}
