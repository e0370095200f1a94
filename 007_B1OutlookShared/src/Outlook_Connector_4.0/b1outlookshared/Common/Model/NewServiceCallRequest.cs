/*
 * Wraps a service-call transport object for creating a new service call and tags it with the
 * NewServiceCallRequest transfer type.
 */
using Elderix.Utilities.Serialization;
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model
{
  public class NewServiceCallRequest : INewServiceCallRequest
  {
    #region Public Properties

    public string DatabaseToWorkWith { get; set; }

    /// <summary>
    /// The converter lets JSON deserialization produce a ServiceCallTransportObject for this
    /// interface-typed property.
    /// </summary>
    [JsonConverter(typeof (ConcreteTypeConverter<ServiceCallTransportObject>))]
    public IServiceCallTransportObject ServiceCallTransportObject { get; set; }

    public TransferDataType TransferType { get; set; }

    #endregion Public Properties

    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="database"></param>
    /// <param name="serviceCallTransportObject"></param>
    public NewServiceCallRequest(string database, IServiceCallTransportObject serviceCallTransportObject) : this()
    {
      // The database is a separate argument and is not read from the transport object. It may
      // therefore differ from any database the object carries, and a null transport object is
      // accepted without error.
      DatabaseToWorkWith = database;

      ServiceCallTransportObject = serviceCallTransportObject;
    }

    /// <summary>
    /// Constructor intended to work with serialization
    /// </summary>
    public NewServiceCallRequest()
    {
      TransferType = TransferDataType.NewServiceCallRequest;
    }

    #endregion Constructors
  }
}
