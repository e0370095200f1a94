namespace Common.Interfaces.Model
{
  /// <summary>
  /// Interface for ValidValue
  /// </summary>
  public interface IValidValue
  {
    /// <summary>
    /// The value member
    /// </summary>
    object ValueMember { get; set; }

    /// <summary>
    /// The display member
    /// </summary>
    object DisplayMember { get; set; }

  }
}
