using Common.Interfaces.Model;

namespace Common.Model
{
  /// <summary>
  /// Object used to store linkes between two types of data like valuemember/displaymember.
  /// 
  /// i.e. internal ID in a database and it's description.
  /// </summary>
  public class ValidValue : IValidValue
  {

    /// <summary>
    /// Value member unique identifier
    /// </summary>
    public object ValueMember { get; set; }


    /// <summary>
    /// Display member
    /// </summary>
    public object DisplayMember { get; set; }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="valueMember">Unique id</param>
    /// <param name="displayMember">Description</param>
    public ValidValue(object valueMember, object displayMember)
    {
      // Both members are untyped objects stored as passed. Nothing here enforces that ValueMember
      // is unique.
      ValueMember = valueMember;
      DisplayMember = displayMember;
    }

    /// <summary>
    /// Constructor intended to be used or the serialization 
    /// </summary>
    public ValidValue()
    {

    }

    public override string ToString()
    {
      // For example, ValueMember 5 and DisplayMember "Open" give "[ValidValue] Value: 5, Display:
      // Open". A null member prints as empty.
      return string.Format("[ValidValue] Value: {0}, Display: {1}", ValueMember, DisplayMember);
    }
  }
}
