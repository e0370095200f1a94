namespace Common.Model
{
  /// <summary>
  /// Carries only a text body, with no TransferType and no interface. The parameterless constructor
  /// leaves Body null.
  /// </summary>
  public class SingleTrackingDataResponse
  {
    #region String Body
    
    public string Body { get; set; }

    #endregion

    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="body">String</param>
    public SingleTrackingDataResponse(string body)
    {
      Body = body;
    }

    /// <summary>
    /// Constructor intended to be used when serializing
    /// </summary>
    public SingleTrackingDataResponse()
    {
    }

    #endregion
  }
}
