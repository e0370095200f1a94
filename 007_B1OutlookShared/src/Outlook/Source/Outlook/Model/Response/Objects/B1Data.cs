/*
 * Abstract base with no members; B1Employee, ContactInformationResponse,
 * NumberingSeriesNextnumberResponse and both UniversalFunctionSqlReport classes derive from it.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    public abstract class B1Data
    {
    }
}
