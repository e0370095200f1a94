/*
 * Carries no data; only its type identifies the request.
 */
namespace Common.Model
{
  public class UserDatabaseInformationRequest
  {
    #region Constructor
    /// <summary>
    /// Constructor
    /// </summary>
    public UserDatabaseInformationRequest()
    {
    }
    #endregion
  }
}
