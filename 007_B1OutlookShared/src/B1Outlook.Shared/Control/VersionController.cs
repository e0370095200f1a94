/*
 * Holds the numeric version 51 and its dotted string form, "1.0.51".
 */
namespace ServerComponent.Shared.Control
{
    public static class VersionController
    {

        public const int CurrentVersion = 51;
        public static string VersionAsString = "1.0." + CurrentVersion;

    }
}
