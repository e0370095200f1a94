/*
 * Phone number slots numbered 1 to 4; Phone is an alias of Phone1.
 */
namespace Common.Model
{
    public enum PhoneType
    {
        Phone1 = 1,
        Phone2,
        Fax,
        Mobile,
        Phone = Phone1,
    }
}
