/*
 * Wraps an activity transport object for creating a new activity and tags it with the
 * NewActivityRequest transfer type.
 */
using Elderix.Utilities.Serialization;
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model
{
  public class NewActivityRequest : ISingleDatabaseRequest
  {
    #region Public Properties

    public string DatabaseToWorkWith { get; set; }

    /// <summary>
    /// During JSON deserialization, the converter creates an ActivityTransportObject for this
    /// interface-typed property.
    /// </summary>
    [JsonConverter(typeof(ConcreteTypeConverter<ActivityTransportObject>))]
    public IActivityTransportObject ActivityTransportObject { get; set; }

    public TransferDataType TransferType { get; set; }
    #endregion

    #region Constructors

    public NewActivityRequest(IActivityTransportObject activityTransportObject)
      : this()
    {
      // The target database comes from the transport object itself, so passing null fails here
      // with a NullReferenceException.
      DatabaseToWorkWith = activityTransportObject.Database;

      ActivityTransportObject = activityTransportObject;
    }

    /// <summary>
    /// Constructor intended to be used by the serialization
    /// </summary>
    public NewActivityRequest()
    {
      TransferType = TransferDataType.NewActivityRequest;
    }

    #endregion
  }
}
