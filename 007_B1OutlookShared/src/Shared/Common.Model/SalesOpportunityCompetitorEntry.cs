using Common.Interfaces.Model;

namespace Common.Model
{
    /// <summary>
    /// Holds one competitor line of a sales opportunity as a plain settable object behind
    /// ISalesOpportunityCompetitorEntry. It is filled either all at once through the full
    /// constructor or property by property after the empty one.
    /// </summary>
    public class SalesOpportunityCompetitorEntry : ISalesOpportunityCompetitorEntry
    {
        public int SalesOpportunityId { get; set; }
        public int LineNumber { get; set; }
        public int CompetitorId { get; set; }
        public string Details { get; set; }
        public bool Won { get; set; }
        public ThreatLevel ThreatLevel { get; set; }

        public SalesOpportunityCompetitorEntry(int salesOpportunityId, int lineNumber, int competitorId, string details, bool won, ThreatLevel threatLevel)
        {
            SalesOpportunityId = salesOpportunityId;
            LineNumber = lineNumber;
            CompetitorId = competitorId;
            Details = details;
            Won = won;
            ThreatLevel = threatLevel;
        }

        /// <summary>
        /// Leaves Details null, the ids and LineNumber at 0, Won false and ThreatLevel at its zero
        /// value.
        /// </summary>
        public SalesOpportunityCompetitorEntry()
        {
        }
    }
}
