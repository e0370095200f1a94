namespace B1Connector.Interface.Interface
{
    /// <summary>
    /// Implemented by MetadataExecption; same members as IDiConnectionException, kept separate.
    /// </summary>
    public interface IMetaDataExepction
    {
        /// <summary>
        /// Error code associated to the exception (from DiApi)
        /// </summary>     
        int ErrorCode { get; set; }

        /// <summary>
        /// Description of the exception
        /// </summary>
        string Description { get; set; }

    }
}
