/*
 * Three default employee roles with the negative codes -4 to -2.
 */
namespace Common.Model
{
    public enum B1EmployeeDefaultRoles
    {
        Purchasing = -4,
        Sales = -3,
        Technician = -2
    }
}
