/*
 * Plain record of a competitor with its default threat level as an enum and free-text details; the
 * empty constructor leaves every field at its default.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class Competitor
    {
        public int CompetitorId { get; set; }
        public string CompetitorName { get; set; }
        /// <summary>
        /// Typed as the ThreatLevel enum, whereas B1Competitor stores an int.
        /// </summary>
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
