/*
 * Ranks how likely a cause is, from VeryUnlikely 10 to VeryLikely 50.
 */
namespace SBO.DiApiErrorHelper.Model
{
    public enum LikelyhoodOfThisBeingTheReason
    {
        VeryUnlikely = 10,
        Unlikely = 20,
        FiftyFifty = 30,
        Likely = 40,
        VeryLikely = 50
    }
}
