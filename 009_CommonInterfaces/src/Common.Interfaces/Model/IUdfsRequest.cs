/*
 * Asks one database for the user-defined fields of one table.
 */
using Common.Model;

namespace Common.Interfaces.Model
{
    public interface IUdfsRequest : ISingleDatabaseRequest
    {
        string Table { get; set; }
    }
}
