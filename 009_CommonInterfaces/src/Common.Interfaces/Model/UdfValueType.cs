/*
 * How IUdfEx.Value is to be read; Date (0) is the default.
 */
namespace Common.Interfaces.Model
{
    public enum UdfValueType
    {
        Date = 0,
        Integer = 1,
        Decimal = 2,
        Alpha = 3,
        Text = 4
    }
}
