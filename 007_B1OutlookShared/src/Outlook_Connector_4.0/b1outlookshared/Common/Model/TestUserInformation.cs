using Elderix.Utilities.Serialization;
using Common.Interfaces.Model;
namespace Common.Model
{
  public class TestUserInformationRequest : ISingleDatabaseRequest
  {
    public string Username { get; set; }

    public string Password { get; set; }

    public string DatabaseToWorkWith { get; set; }

    public TransferDataType TransferType { get; set; }

    /// <summary>.
    /// Constructor
    /// </summary>
    /// <param name="username"></param>
    /// <param name="password"></param>
    /// <param name="database"></param>
    public TestUserInformationRequest(string username, string password, string database)
      : this()
    {
      // Values are stored as given, with no trimming or empty checks.
      Username = username;
      Password = password;
      DatabaseToWorkWith = database;
    }

    /// <summary>
    /// Constructor intended to be used by the serialization
    /// </summary>
    public TestUserInformationRequest()
    {
      // The tag is set here, and the credential constructor chains to this before assigning its
      // values.
      TransferType = TransferDataType.TestUserInformationRequest;
    }
  }
}
