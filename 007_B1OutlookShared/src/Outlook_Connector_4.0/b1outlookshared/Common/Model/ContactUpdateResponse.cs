using Common.Interfaces.Model;

namespace Common.Model
{
  public class ContactUpdateResponse : IResponse
  {
    #region Public Properties

    public string Code { get; set; }

    public string DisplayCode { get; set; }

    public string Database { get; set; }

    public ObjectType ObjectType { get; set; }
    #endregion

    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="code"></param>
    /// <param name="dataBase"></param>
    public ContactUpdateResponse(string code, string dataBase) : this()
    {
      Code = code;
      // DisplayCode starts equal to Code.
      DisplayCode = code;
      Database = dataBase;
    }

    /// <summary>
    /// Constructor intended to be used by the serialization
    /// </summary>
    public ContactUpdateResponse()
    {
      // Sets ObjectType to the enum's zero value; no specific object type is chosen for contact
      // updates.
      ObjectType = default(ObjectType);
    }

    #endregion
  }
}
