/*
 * Declares a contract with one read-write Database string property.
 */
namespace Common.Interfaces.Model
{
    public interface IKeyNameValidValue
    {
        string Database { get; set; }
    }
}
