/*
 * Asks one database for the custom-field definitions of a table, tagged UdfsRequest.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class UdfsRequest : IUdfsRequest
    {
        #region IUdfsRequest Members

        public TransferDataType TransferType { get; set; }

        public string DatabaseToWorkWith { get; set; }

        public string Table { get; set; }

        #endregion

        public UdfsRequest(string database, string table) : this()
        {
            DatabaseToWorkWith = database;
            Table = table;
        }

        public UdfsRequest()
        {
            TransferType = TransferDataType.UdfsRequest;
        }
    }
}
