/*
 * Describes a response object that names a database and a card code.
 */
namespace Common.Model
{
    public interface IResponseDatabaseCardCodeObject
    {
        string Database { get; set; }
        string CardCode { get; set; }
    }
}
