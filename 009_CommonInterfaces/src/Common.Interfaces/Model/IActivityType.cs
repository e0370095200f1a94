namespace Common.Interfaces.Model
{
    public interface IActivityType
    {
    }
}
