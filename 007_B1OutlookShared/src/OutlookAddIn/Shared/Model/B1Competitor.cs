/*
 * Plain record of a competitor entry for one database, with a full constructor and an empty one
 * that leaves all fields at their defaults.
 */
namespace Common.Model
{
    public class B1Competitor
    {
        public int CompetitorId { get; set; }
        public string CompetitorName { get; set; }
        /// <summary>
        /// ThreatLevel is a raw int here, unlike the enum used by Competitor.
        /// </summary>
        public int ThreatLevel { get; set; }
        public string Remarks { get; set; }
        public string Database { get; set; }

        public B1Competitor(int competitorId, string competitorName, int threatLevel, string remarks, string database)
        {
            CompetitorId = competitorId;
            CompetitorName = competitorName;
            ThreatLevel = threatLevel;
            Remarks = remarks;
            Database = database;
        }

        public B1Competitor()
        {

        }
    }
}
