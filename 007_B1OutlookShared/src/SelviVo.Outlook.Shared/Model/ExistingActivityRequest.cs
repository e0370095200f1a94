/*
 * Asks one database for an existing activity by primary key. The parameterless constructor sets
 * TransferDataType.ExistingActivityFind, and the two-argument constructor chains to it, so the tag
 * is set either way.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class ExistingActivityRequest : ISingleDatabaseRequest
    {
        public string DatabaseToWorkWith { get; set; }
        public int PrimaryKey { get; set; }
        public TransferDataType TransferType { get; set; }

        public ExistingActivityRequest(string database, int primaryKey)
            : this()
        {
            DatabaseToWorkWith = database;
            PrimaryKey = primaryKey;
        }

        public ExistingActivityRequest()
        {
            TransferType = TransferDataType.ExistingActivityFind;
        }
    }
}
