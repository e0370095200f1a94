/*
 * Declares no members; a type for a sales opportunity's competitor entries.
 */
namespace Common.Interfaces.Model
{
    public interface ISalesOpportunityCompetitorEntry
    {
    }
}
