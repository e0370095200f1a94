/*
 * Asks one database for the custom fields of a table, picked by a primary key and key identifiers.
 * The secondary key identifier is optional and defaults to null. It uses the UdfsRequest tag, the
 * same one UdfsRequest uses.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class UdfsRequestEx : ISingleDatabaseRequest
    {
        public TransferDataType TransferType { get; set; }

        public string DatabaseToWorkWith { get; set; }

        public string Table { get; set; }

        public string PrimaryKey { get; set; }

        public string PrimaryKeyUid { get; set; }

        public string SecondaryKeyUid { get; set; }

        public UdfsRequestEx(string database, string table, string primaryKey, string primaryKeyUid, string secondaryKeyUid = null) : this()
        {
            DatabaseToWorkWith = database;
            Table = table;
            PrimaryKey = primaryKey;
            PrimaryKeyUid = primaryKeyUid;
            SecondaryKeyUid = secondaryKeyUid;
        }

        public UdfsRequestEx()
        {
            TransferType = TransferDataType.UdfsRequest;
        }
    }
}
