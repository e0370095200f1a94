/*
 * Tells users from employees by negative codes; the default 0 has no name.
 */
namespace Common.Interfaces.Model
{
    public enum UserType
    {
        User = -5,
        Employee = -10
    }
}
