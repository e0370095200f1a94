namespace Common.Interfaces.Model
{
    public interface IServiceCallSolution
    {
    }
}
