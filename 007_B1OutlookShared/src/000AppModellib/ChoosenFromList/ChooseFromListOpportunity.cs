/*
 * Selection row for a sales opportunity with an int key, its name, the partner name and the id of
 * its last line.
 */
namespace Common.Model
{
    public class ChooseFromListOpportunity : ChooseFromList<int>
    {
        public string OpportunityName { get; set; }
        public string BpName { get; set; }
        public int LastLineId { get; set; }

        public ChooseFromListOpportunity(int primaryKey, string opportunityName, string bpName,int lastLineId) : base (primaryKey)
        {
            OpportunityName = opportunityName;
            BpName = bpName;
            LastLineId = lastLineId;
        }
    }
}    
