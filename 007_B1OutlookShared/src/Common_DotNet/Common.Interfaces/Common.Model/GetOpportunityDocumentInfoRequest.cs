/*
 * Identifies one document by object type and primary key in one database, for an opportunity
 * document info lookup. The constructor takes the database last and chains to the parameterless
 * one, which sets TransferType to GetOpportunityDocumentInfo.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class GetOpportunityDocumentInfoRequest : ISingleDatabaseRequest
    {
        public TransferDataType TransferType { get; set; }

        public ObjectType ObjectType { get; set; }

        public int PrimaryKey { get; set; }

        public string DatabaseToWorkWith { get; set; }

        public GetOpportunityDocumentInfoRequest(ObjectType objectType, int primaryKey, string database) : this()
        {
            ObjectType = objectType;
            PrimaryKey = primaryKey;
            DatabaseToWorkWith = database;
        }

        public GetOpportunityDocumentInfoRequest()
        {
            TransferType = TransferDataType.GetOpportunityDocumentInfo;
        }
    }
}
