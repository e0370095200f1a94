/*
 * Three states numbered 1 to 3; the default 0 has no name.
 */
namespace Common.Interfaces.Model
{
    public enum StatusType
    {
        Open = 1,
        Won = 2,
        Lost = 3,
    }
}
