/*
 * Holds one test payload string and the database it came from, tagged TestData.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class TestData
    {
        public string Database { get; set; }
        public TransferDataType TransferType { get; set; }

        public string Data { get; set; }

        public TestData(string database, string data) : this()
        {
            Database = database;
            Data = data;
        }

        public TestData()
        {
            TransferType = TransferDataType.TestData;
        }
    }
}
