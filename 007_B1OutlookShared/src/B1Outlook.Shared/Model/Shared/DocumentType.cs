/*
 * Three document categories, numbered 1 to 3.
 */
namespace B1Outlook.Shared.Model.Shared
{
    public enum DocumentType
    {
        Customer = 1,
        Vendor = 2,
        ServiceCall = 3,
    }
}
