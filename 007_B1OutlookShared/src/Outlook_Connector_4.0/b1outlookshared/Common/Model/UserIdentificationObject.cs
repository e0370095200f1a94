/*
 * Groups the three int identifiers of one user; the empty constructor leaves all of them at 0.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
  public class UserIdentificationObject : IUserIdentificationObject
  {
    public int UserId { get; set; }

    public int EmployeeId { get; set; }

    public int SalesPersonId { get; set; }

    public UserIdentificationObject(int userId, int employeeId, int salesPersonId)
    {
      UserId = userId;
      EmployeeId = employeeId;
      SalesPersonId = salesPersonId;
    }

    public UserIdentificationObject()
    {
    }
  }
}
