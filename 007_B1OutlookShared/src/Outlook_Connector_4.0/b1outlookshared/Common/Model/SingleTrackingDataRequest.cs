/*
 * Asks for one tracking record by its code within a single database, tagged with the
 * SingleTrackingDataRequest transfer type.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
  public class SingleTrackingDataRequest : ISingleDatabaseRequest
  {
    #region Public Properties

    public TransferDataType TransferType { get; set; }

    public string DatabaseToWorkWith { get; set; }

    public string TrackingCode { get; set; }
    #endregion

    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    public SingleTrackingDataRequest(string trackingCode, string database) : this()
    {
      // The tracking code comes before the database in this constructor. That is the reverse of
      // the untracking requests, so two string arguments are easy to swap by mistake.
      TrackingCode = trackingCode;
      DatabaseToWorkWith = database;
    }

    /// <summary>
    /// Constructor intended to be used when serializing
    /// </summary>
    public SingleTrackingDataRequest()
    {
      TransferType = TransferDataType.SingleTrackingDataRequest;
    }


    #endregion
  }
}
