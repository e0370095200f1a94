using Common.Interfaces.Model;

namespace Common.Model
{
  /// <summary>
  /// Timeline for one business partner in one database. Its filter adds payment flags to the set in
  /// OpenObjectRequestFilter.
  /// </summary>
  public class TimelineRequest : ISingleDatabaseRequest
  {
    #region Public Properties

    public string CardCode { get; set; }

    public BusinessPartnerType BpType { get; set; }

    public string DatabaseToWorkWith { get; set; }

    public TimelineRequestFilter Filter { get; set; }

    public TransferDataType TransferType { get; set; }
    #endregion

    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="cardCode">Cardcode of the object</param>
    /// <param name="bpType">Business partner type, Customer or supplier</param>
    /// <param name="database">The database where the emial originates from</param>
    /// <param name="filter">Timeline filter</param>
    public TimelineRequest(string cardCode, BusinessPartnerType bpType, string database, TimelineRequestFilter filter)
      : this()
    {
      // Filter is stored as given and stays null if null is passed.
      CardCode = cardCode;
      BpType = bpType;
      DatabaseToWorkWith = database;
      Filter = filter;
    }

    /// <summary>
    /// Constructor intended to be used by the serialization
    /// </summary>
    public TimelineRequest()
    {
      TransferType = TransferDataType.TimelineRequest;
    }

    #endregion
  }
}
