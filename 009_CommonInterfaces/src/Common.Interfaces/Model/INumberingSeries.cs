/*
 * Declares a contract of an integer SeriesNumber and a boolean IsManual flag.
 */
namespace Common.Interfaces.Model
{
    public interface INumberingSeries
    {
        int SeriesNumber { get; set; }
        bool IsManual { get; set; }
    }
}
