using Elderix.Utilities.Serialization;
using Common.Interfaces.Model;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Common.Model
{
  public class ContactInformationResponse : IContactInformationResponse
  {
    #region Public Properties

    public string Code { get; set; }

    public string Database { get; set; }    

    public TransferDataType TransferType { get; set; }

    /// <summary>
    /// The list is typed by interface, so this converter is needed to create each entry as
    /// ContactInformation. Without it, deserialization cannot instantiate the interface.
    /// </summary>
    [JsonConverter(typeof(ConcreteTypeConverter<IContactInformation, ContactInformation>))]
    public List<IContactInformation> Contacts { get; set; }
    #endregion

    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="code">The object code</param>
    /// <param name="database">The database</param>
    /// <param name="contacts">List of contacts</param>
    public ContactInformationResponse(string code, string database, List<IContactInformation> contacts)
      : this()
    {
      Code = code;
      Database = database;
      Contacts = contacts;
    }

    /// <summary>
    /// Constructor intended to be useed when serializing
    /// </summary>
    public ContactInformationResponse()
    {
      // Tagged with ContactInformationRequest, so this response carries the same tag as its
      // request.
      TransferType = TransferDataType.ContactInformationRequest;
    }
    #endregion
  }
}
