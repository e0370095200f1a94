namespace Common.Interfaces.Model
{
    public interface INumberingSeries
    {
        int SeriesNumber { get; set; }
    }
}
