/*
 * NA, NotApplicable and Unknown all equal Undefined, value 2.
 */
namespace Common.Model
{
    public enum Gender
    {
        Female = 0,
        Male = 1,
        Undefined = 2,
        NA = Undefined,
        NotApplicable = Undefined,
        Unknown = Undefined,
        Other = 3,
    }
}
