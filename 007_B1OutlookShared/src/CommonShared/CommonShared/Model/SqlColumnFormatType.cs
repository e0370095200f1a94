/*
 * SQL column formats 1 to 4; Double shares Decimal's value, 3.
 */
namespace Common.Model
{
    public enum SqlColumnFormatType
    {
        String = 1,
        Integer = 2,
        Decimal = 3,
        DateTime = 4,
        Double = Decimal,
    }
}
