using Common.Interfaces.Model;

namespace Common.Model
{
  public class NewServiceCallResponse : IResponse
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
    /// <param name="database"></param>
    public NewServiceCallResponse(string code, string database) : this()
    {
      Code = code;
      // DisplayCode starts equal to Code.
      DisplayCode = code;
      Database = database;
    }

    /// <summary>
    /// Constructor intended to be used when serializing
    /// </summary>
    public NewServiceCallResponse()
    {
      // ObjectType is ServiceCall for both constructors.
      ObjectType = ObjectType.ServiceCall;
    }

    #endregion
  }
}
