using Common.Interfaces.Model;
using System.Collections.Generic;

namespace Common.Model
{
  public class B1EmployeesResponse : IDataResponse
  {
    #region Public Properties

    public TransferDataType TransferType { get; set; }

    public List<B1Employee> Employees { get; set; }

    #endregion

    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="employees"></param>
    public B1EmployeesResponse(List<B1Employee> employees)
      : this()
    {
      Employees = employees;
    }

    /// <summary>
    /// Constructor intended to be used when serializing.
    /// </summary>
    public B1EmployeesResponse()
    {
      // Uses the same B1Employee tag as the single employee type. The list constructor chains
      // here, so the tag is set before Employees is.
      TransferType = TransferDataType.B1Employee;
    }

    #endregion
  }
}
