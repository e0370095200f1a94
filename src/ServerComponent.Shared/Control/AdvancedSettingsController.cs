/*
 * Reads the advanced settings from their JSON file on every call, with defaults when the file is
 * absent.
 */
using ServerComponent.Shared.Model;

namespace ServerComponent.Shared.Control
{
    public static class AdvancedSettingsController
    {
        public const string SettingsFileName = "CRMFO_ADVANCED_SETTINGS.json";

        public static AdvancedSettings GetSettings()
        {
            return SettingsFile.Read<AdvancedSettings>(SettingsFileName);
        }
    }
}
