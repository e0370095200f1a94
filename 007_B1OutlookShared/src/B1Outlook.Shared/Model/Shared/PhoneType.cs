/*
 * Phone number slots, numbered 1 to 4.
 */
namespace B1Outlook.Shared.Model.Shared
{
    public enum PhoneType
    {
        Phone1 = 1,
        Phone2 = 2,
        Fax = 3,
        Mobile = 4,
    }
}
