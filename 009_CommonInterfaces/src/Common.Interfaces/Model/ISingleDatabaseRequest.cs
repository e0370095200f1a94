/*
 * Adds to IRequest the name of the one database a request targets.
 */
namespace Common.Interfaces.Model
{
    public interface ISingleDatabaseRequest : IRequest
    {
        string DatabaseToWorkWith { get; set; }
    }
}
