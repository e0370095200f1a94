/*
 * Request contract holding a card code, a database name and an integer MaxRecords.
 */
namespace Common.Interfaces.Model
{
    public interface IAllTrackedRequest
    {
        string CardCode { get; set; }
        string DatabaseToWorkWith { get; set; }
        int MaxRecords { get; set; }
    }
}
