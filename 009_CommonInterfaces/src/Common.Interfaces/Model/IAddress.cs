namespace Common.Interfaces.Model
{
    public interface IAddress
    {
    }
}
