/*
 * Names one activity by primary key in one database for deletion. The two-argument constructor
 * chains to the parameterless one, which sets TransferType to DeleteActivity. A parameterless
 * instance has PrimaryKey zero.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class DeleteActivityRequest : ISingleDatabaseRequest
    {
        public string DatabaseToWorkWith { get; set; }
        public int PrimaryKey { get; set; }
        public TransferDataType TransferType { get; set; }

        public DeleteActivityRequest(string database, int primaryKey) : this()
        {
            DatabaseToWorkWith = database;
            PrimaryKey = primaryKey;
        }

        public DeleteActivityRequest()
        {
            TransferType = TransferDataType.DeleteActivity;
        }
    }
}
