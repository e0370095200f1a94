/*
 * Request contract carrying a database name, a search term and an int ServiceCall.
 */
namespace Common.Interfaces.Model
{
    public interface IServiceCallSolutionsRequest
    {
        string DatabaseToWorkWith { get; set; }
        string SearchTerm { get; set; }
        int ServiceCall { get; set; }
    }
}
