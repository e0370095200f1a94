namespace Common.Interfaces.Model
{
    public interface IAllTrackedRequest
    {
    }
}
