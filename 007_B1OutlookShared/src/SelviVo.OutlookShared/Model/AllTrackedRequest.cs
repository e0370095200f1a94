/*
 * Asks one database for the tracked items tied to a card code and an e-mail GUID. It is tagged
 * AllTracked by the parameterless constructor, which the full constructor chains to.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class AllTrackedRequest : IAllTrackedRequest
    {
        public string CardCode { get; set; }
        public string EmailGuid { get; set; }
        public int MaxRecords { get; set; }
        public TransferDataType TransferType { get; set; }
        public string DatabaseToWorkWith { get; set; }

        /// <summary>
        /// maxRecords is optional, and callers that omit it send 0.
        /// </summary>
        public AllTrackedRequest(string cardCode, string emailGuid, string database, int maxRecords=0)
            : this()
        {
            CardCode = cardCode;
            EmailGuid = emailGuid;
            DatabaseToWorkWith = database;
            MaxRecords = maxRecords;
        }

        public AllTrackedRequest()
        {
            TransferType = TransferDataType.AllTracked;
        }
    }
}
