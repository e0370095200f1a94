/*
 * Three levels, starting at Low = 1.
 */
namespace B1Outlook.Shared.Model.Shared
{
    public enum ThreatLevel
    {
        Low = 1,
        Medium = 2,
        High = 3,
    }
}
