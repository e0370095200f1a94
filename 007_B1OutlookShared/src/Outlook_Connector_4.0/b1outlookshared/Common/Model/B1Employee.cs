using Common.Interfaces.Model;
using System.Collections.Generic;

namespace Common.Model
{
  public class B1Employee
  {
    #region Public Properties

    public int Id { get; set; }

    public string LastName { get; set; }

    public string FirstName { get; set; }

    /// <summary>
    /// Last name comes first. For example, LastName "B" and FirstName "A" give "B A". A null part
    /// becomes empty, so a missing first name leaves a trailing space.
    /// </summary>
    public string FullName { get { return LastName + " " + FirstName; } }

    public int UserId { get; set; }

    public string Database { get; set; }

    public TransferDataType TransferType { get; set; }

    public int SlpCode { get; set; }

    public List<int> Roles { get; set; }

    #endregion

    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="id"></param>
    /// <param name="lastName"></param>
    /// <param name="firstName"></param>
    /// <param name="userId"></param>
    /// <param name="database"></param>
    /// <param name="slpCode"></param>
    /// <param name="roles"></param>
    public B1Employee(int id, string lastName, string firstName, int userId, string database, int slpCode, List<int> roles)
      : this()
    {
      Id = id;
      LastName = lastName;
      FirstName = firstName;
      UserId = userId;
      Database = database;
      SlpCode = slpCode;
      Roles = roles;
    }

    /// <summary>
    /// Constructor intended to be used for the serialization.
    /// </summary>
    public B1Employee()
    {
      // Both constructors and deserialization tag the object as B1Employee, because the full
      // constructor chains here first.
      TransferType = TransferDataType.B1Employee;
    }

    #endregion
  }
}
