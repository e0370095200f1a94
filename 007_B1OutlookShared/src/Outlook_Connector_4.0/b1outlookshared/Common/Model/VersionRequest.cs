/*
 * Carries the current version number as an int, which is 0 when built empty.
 */
namespace Common.Model
{
  public class VersionRequest
  {
    public int CurrentVersion { get; set; }
    public VersionRequest(int currentVersion)
    {
      CurrentVersion = currentVersion;
    }

    public VersionRequest()
    {
    }
  }
}
