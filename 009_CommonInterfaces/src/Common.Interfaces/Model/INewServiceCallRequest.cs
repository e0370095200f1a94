namespace Common.Interfaces.Model
{
    public interface INewServiceCallRequest
    {
    }
}
