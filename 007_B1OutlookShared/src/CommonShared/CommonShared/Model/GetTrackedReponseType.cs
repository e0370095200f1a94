/*
 * Kinds of tracked response; Email (1) is the only member.
 */
namespace Common.Model
{
    public enum GetTrackedReponseType
    {
        Email = 1,
    }
}
