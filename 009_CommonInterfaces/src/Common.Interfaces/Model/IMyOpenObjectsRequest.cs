namespace Common.Interfaces.Model
{
    public interface IMyOpenObjectsRequest
    {
    }
}
