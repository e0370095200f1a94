/*
 * Exposes only a settable Database name for an activity subject.
 */
namespace Common.Interfaces.Model
{
    public interface IActivitySubject
    {
        string Database { get; set; }
    }
}
