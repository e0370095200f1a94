using Common.Interfaces.Model;

namespace Common.Model
{
  /// <summary>
  /// The answer from the server after a new activity have been created
  /// </summary>
  public class NewActivityResponse : IResponse
  {
    #region Public Properties

    /// <summary>
    /// The code of the new activity
    /// </summary>
    public string Code { get; set; }

    /// <summary>
    /// The display code
    /// </summary>
    public string DisplayCode { get; set; }

    /// <summary>
    /// The database
    /// </summary>
    public string Database { get; set; }

    /// <summary>
    /// The object type of the object created
    /// </summary>
    public ObjectType ObjectType { get; set; }

    /// <summary>
    /// Exists only on new activities
    /// </summary>
    public B1ActivityForSalesOpportunity NewB1Activity { get; set; }

    #endregion Public Properties

    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="code"></param>
    /// <param name="dataBase"></param>
    /// <param name="newB1Activity"></param>
    public NewActivityResponse(string code, string dataBase, B1ActivityForSalesOpportunity newB1Activity) : this()
    {
      Code = code;
      // DisplayCode starts equal to Code. The setter is public, so it can be replaced with other
      // display text.
      DisplayCode = code;
      Database = dataBase;
      NewB1Activity = newB1Activity;
    }

    /// <summary>
    /// Constructor intended to be used by the serialization
    /// </summary>
    public NewActivityResponse()
    {
      // ObjectType is Activity whichever constructor runs, since the full constructor chains here
      // first. NewB1Activity stays null unless it is passed in.
      ObjectType = ObjectType.Activity;
    }

    #endregion Constructors
  }
}
