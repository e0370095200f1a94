/*
 * Kinds of tracked-item response; Email is the only one.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    public enum GetTrackedReponseType
    {
        Email = 1,
    }
}
