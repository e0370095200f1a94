/*
 * Distinguishes items (1) from services (2).
 */
namespace B1Outlook.Shared.Model.Shared
{
    public enum ItemOrService
    {
        Item = 1,
        Service = 2,
    }
}
