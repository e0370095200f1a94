namespace B1Connector.Interface.Interface
{
    /// <summary>
    /// Diconnection exception
    /// </summary>
    public interface IDiConnectionException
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
