namespace Common.Model
{
  /// <summary>
  /// Uses Database rather than DatabaseToWorkWith and has no TransferType. It implements none of
  /// the request interfaces.
  /// </summary>
  public class TopTrackingRequest
  {
    #region Public Properties

    public string CardCode { get; set; }
    public string Database { get; set; }
    #endregion

    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="cardCode"></param>
    /// <param name="database"></param>
    public TopTrackingRequest(string cardCode, string database)
    {
      CardCode = cardCode;
      Database = database;
    }

    /// <summary>
    /// Constructor intended to be useed with serialization
    /// </summary>
    public TopTrackingRequest()
    {
    }
    #endregion
  }
}
