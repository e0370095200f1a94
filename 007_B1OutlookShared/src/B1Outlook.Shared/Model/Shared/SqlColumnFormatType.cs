/*
 * Value kinds for SQL result columns.
 */
namespace B1Outlook.Shared.Model.Shared
{
    public enum SqlColumnFormatType
    {
        String = 1,
        Integer = 2,
        Decimal = 3,
        DateTime = 4,
    }
}
