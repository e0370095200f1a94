/*
 * Declares a contract with one read-write integer SolutionCode.
 */
namespace Common.Interfaces.Model
{
    public interface IServiceCallSolution
    {
        int SolutionCode { get; set; }
    }
}
