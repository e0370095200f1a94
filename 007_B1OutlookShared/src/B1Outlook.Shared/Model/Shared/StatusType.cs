/*
 * States of an opportunity, starting at Open = 1.
 */
namespace B1Outlook.Shared.Model.Shared
{
    public enum StatusType
    {
        Open = 1,
        Won = 2,
        Lost = 3,
    }
}
