/*
 * Declares no members, so an instance carries no filter values.
 */
namespace Common.Model
{
    public class ChooseFromListOpportunityParameter
    {
    }
}
