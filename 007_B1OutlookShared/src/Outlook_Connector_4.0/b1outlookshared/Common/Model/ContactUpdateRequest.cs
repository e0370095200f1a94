/*
 * Wraps a contact-person transport object for an update call and tags it with the
 * ContactUpdateRequest transfer type.
 */
using Elderix.Utilities.Serialization;
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model
{
  public class ContactUpdateRequest : IContactUpdateRequest
  {
    #region Public Properties

    public string DatabaseToWorkWith { get; set; }

    /// <summary>
    /// On JSON deserialization, the converter builds a ContactPersonTransportObject behind this
    /// interface-typed property, because an interface cannot be instantiated directly.
    /// </summary>
    [JsonConverter(typeof(ConcreteTypeConverter<ContactPersonTransportObject>))]
    public IContactPersonTransportObject ContactPersonTransportObject { get; set; }

    public TransferDataType TransferType { get; set; }
    #endregion

    #region Constructors

    public ContactUpdateRequest(IContactPersonTransportObject contactPersonTransportObject)
      : this()
    {
      // The database is read from the transport object, so a null argument throws
      // NullReferenceException here, before anything is stored.
      DatabaseToWorkWith = contactPersonTransportObject.Database;

      ContactPersonTransportObject = contactPersonTransportObject;
    }

    /// <summary>
    /// Constructor intended to be used by the serialization
    /// </summary>
    public ContactUpdateRequest()
    {
      TransferType = TransferDataType.ContactUpdateRequest;
    }

    #endregion
  }
}
