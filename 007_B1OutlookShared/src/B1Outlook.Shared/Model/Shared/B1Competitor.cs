/*
 * Holds one competitor record of a database as a B1Data result: id, name, threat level and
 * remarks.
 */
using B1Outlook.Shared.Model.Response.Objects;

namespace B1Outlook.Shared.Model.Shared
{
    public class B1Competitor : B1Data
    {
        public int CompetitorId { get; set; }
        public string CompetitorName { get; set; }
        public int ThreatLevel { get; set; }
        public string Remarks { get; set; }
        public string DataBase { get; set; }

        /// <summary>
        /// ThreatLevel here is a plain int, unlike the ThreatLevel enum used by Competitor, and no
        /// range is checked on it.
        /// </summary>
        public B1Competitor(int competitorId, string competitorName, int threatLevel, string remarks, string dataBase)
        {
            CompetitorId = competitorId;
            CompetitorName = competitorName;
            ThreatLevel = threatLevel;
            Remarks = remarks;
            DataBase = dataBase;
        }
        
        public B1Competitor()
        {
        }
    }
}
