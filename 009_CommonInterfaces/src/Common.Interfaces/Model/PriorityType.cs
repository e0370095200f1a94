/*
 * Priority from 0 to 2 in rising order, so Low is the default.
 */
namespace Common.Interfaces.Model
{
    public enum PriorityType
    {
        Low,
        Medium,
        High
    }
}
