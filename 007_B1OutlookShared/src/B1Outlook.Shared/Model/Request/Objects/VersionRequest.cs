/*
 * Carries the caller's integer version, the same kind of value as
 * VersionController.CurrentVersion.
 */
namespace B1Outlook.Shared.Model.Request.Objects
{
    public class VersionRequest
    {
        public int CurrentVersion;

        public VersionRequest(int currentVersion)
        {
            CurrentVersion = currentVersion;
        }

        public VersionRequest()
        {
            
        }
    }
}
