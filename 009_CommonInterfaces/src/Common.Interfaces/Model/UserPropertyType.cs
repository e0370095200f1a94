/*
 * Property value kinds with gapped codes; any other number cast in has no name.
 */
namespace Common.Interfaces.Model
{
    public enum UserPropertyType
    {
        None = 0, 
        String = 1,
        Double = 3,
        DateTime = 5,
        Boolean = 6,
        Decimal = 14,
        Integer = 20
    }
}
