namespace Common.Interfaces.Model
{
    public interface IB1Activity
    {
    }
}
