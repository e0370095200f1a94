/*
 * Reads the email settings file once and keeps the result for later calls; ClearCache drops it so
 * the next GetSettings reads the file again.
 */
using ServerComponent.Shared.Model;

namespace ServerComponent.Shared.Control
{
    public static class EmailSettingsController
    {
        public const string SettingsFileName = "CRMFO_EMAIL_SETTINGS.json";

        private static EmailSettings _cache;

        public static EmailSettings GetSettings()
        {
            return _cache ?? (_cache = SettingsFile.Read<EmailSettings>(SettingsFileName));
        }

        public static void ClearCache()
        {
            _cache = null;
        }
    }
}
