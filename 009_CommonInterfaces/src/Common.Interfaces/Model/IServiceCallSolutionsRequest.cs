namespace Common.Interfaces.Model
{
    public interface IServiceCallSolutionsRequest
    {
    }
}
