/*
 * Priority levels ordered so that a higher number means a higher priority.
 */
namespace Common.Model
{
    public enum PriorityType
    {
        /// <summary>
        /// Zero makes Low the default value.
        /// </summary>
        Low = 0,
        Medium = 1,
        High = 2
    }
}
