/*
 * Two-state status: Open is 1 and Closed is 2.
 */
namespace Common.Model
{
    public enum Status
    {
        Open = 1,
        Closed
    }
}
