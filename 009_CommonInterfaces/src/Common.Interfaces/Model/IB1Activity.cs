/*
 * Declares a contract of three read-write integers: ActivityCode, LineNumber and PreExisting.
 */
namespace Common.Interfaces.Model
{
    public interface IB1Activity
    {
        int ActivityCode { get; set; }
        int LineNumber { get; set; }
        int PreExisting { get; set; }
    }
}
