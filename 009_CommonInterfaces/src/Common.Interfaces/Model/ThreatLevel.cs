/*
 * Three levels numbered 1 to 3; the default 0 has no name.
 */
namespace Common.Interfaces.Model
{
    public enum ThreatLevel
    {
        Low = 1,
        Medium = 2,
        High = 3
    }
}
