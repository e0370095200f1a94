/*
 * Kinds of sales analysis; Customer is zero and so the default value.
 */
namespace B1ClientConnector.Shared.Model
{
    public enum SalesAnalysisType
    {
        Customer = 0,
        Items = 1,
        SalesEmployee = 2
    }
}
