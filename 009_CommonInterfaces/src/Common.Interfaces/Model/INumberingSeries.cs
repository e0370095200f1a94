namespace Common.Interfaces.Model
{
    public interface INumberingSeries
    {
    }
}
