/*
 * Request contract pairing a database name with an integer PrimaryKey.
 */
namespace Common.Interfaces.Model
{
    public interface IContactPersonRequest
    {
        string DatabaseToWorkWith { get; set; }
        int PrimaryKey { get; set; }
    }
}
