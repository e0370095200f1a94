/*
 * Data kinds of a user-defined field, numbered 1 to 5.
 */
namespace B1Outlook.Shared.Model.Shared
{
    public enum UdfType
    {
        AlphaNumeric = 1,
        Numeric = 2,
        UnitsAndTotals = 3,
        Date = 4,
        Memo = 5,
    }
}
