/*
 * Holds a competitor with its id, name, default ThreatLevel enum value and details as a B1Data
 * result. Unlike B1Competitor, it carries no database field.
 */
using B1Outlook.Shared.Model.Response.Objects;

namespace B1Outlook.Shared.Model.Shared
{
    public class Competitor : B1Data
    {
        public int CompetitorId { get; set; }
        public string CompetitorName { get; set; }
        public ThreatLevel DefaultThreatLevel { get; set; }
        public string Details { get; set; }

        public Competitor(int competitorId, string competitorName, ThreatLevel defaultThreatLevel, string details)
        {
            CompetitorId = competitorId;
            CompetitorName = competitorName;
            DefaultThreatLevel = defaultThreatLevel;
            Details = details;
        }
        
        public Competitor()
        {
        }
    }
}
