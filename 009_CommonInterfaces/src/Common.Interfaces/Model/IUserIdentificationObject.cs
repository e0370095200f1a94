/*
 * Holds the user, employee and sales person ids of one user.
 */
namespace Common.Interfaces.Model
{
    public interface IUserIdentificationObject
    {
        int UserId { get; set; }
        int EmployeeId { get; set; }
        int SalesPersonId { get; set; }
    }
}
