/*
 * Asks for every tracking entry of one email, identified by EmailGuid, to be removed in one
 * database.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
  public class UnTrackAllRequest : IUnTrackAllRequest
  {
    public string DatabaseToWorkWith { get; set; }

    public TransferDataType TransferType { get; set; }

    public string EmailGuid { get; set; }

    public UnTrackAllRequest(string database, string emailGuid) : this()
    {
      DatabaseToWorkWith = database;
      EmailGuid = emailGuid;
    }

    public UnTrackAllRequest()
    {
      // The two-argument constructor chains here, so both paths carry the UnTrackAllRequest
      // transfer type.
      TransferType = TransferDataType.UnTrackAllRequest;
    }
  }
}
