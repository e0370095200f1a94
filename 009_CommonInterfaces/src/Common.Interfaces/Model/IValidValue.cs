/*
 * One allowed field value: a stored value and a shown text, both untyped.
 */
namespace Common.Interfaces.Model
{
    public interface IValidValue
    {
        object ValueMember { get; set; }
        object DisplayMember { get; set; }
        string ToString();
    }
}
