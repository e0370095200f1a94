/*
 * Kinds of match; BusinessPartner is the only one.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    public enum MatchType
    {
        BusinessPartner = 2,
    }
}
