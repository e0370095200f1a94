
/*
 * Lists where an activity update comes from; B1 is zero, so a default-initialized value reads as
 * B1.
 */
namespace Common.Interfaces.Model
{
    public enum ActivityUpdateSource { Window = 1, Calendar = 2, B1 = 0 }
}
