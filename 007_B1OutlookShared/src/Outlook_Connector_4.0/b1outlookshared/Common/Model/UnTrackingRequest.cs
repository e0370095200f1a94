/*
 * Asks for one tracking entry, identified by its code, to be removed from one database.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
  public class UnTrackingRequest : IUnTrackingRequest
  {
    public string DatabaseToWorkWith { get; set; }

    public TransferDataType TransferType { get; set; }

    public string TrackingCode { get; set; }

    public UnTrackingRequest(string database, string trackingCode)
      : this()
    {
      DatabaseToWorkWith = database;
      TrackingCode = trackingCode;
    }

    public UnTrackingRequest()
    {
      // Both constructors end up with the UnTrackRequest transfer type, because the full one
      // chains here first.
      TransferType = TransferDataType.UnTrackRequest;
    }
  }
}
