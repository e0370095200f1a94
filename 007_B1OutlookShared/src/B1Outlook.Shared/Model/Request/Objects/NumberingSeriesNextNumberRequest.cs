/*
 * Asks for the next number of one numbering series in one database; the series is an int, so it is
 * zero when built without arguments.
 */
namespace B1Outlook.Shared.Model.Request.Objects {
    public class NumberingSeriesNextNumberRequest {
        public string Database { get; set; }
        public int NumberingSeries { get; set; }

        public NumberingSeriesNextNumberRequest(string database, int numberingSeries)
        {
            Database = database;
            NumberingSeries = numberingSeries;
        }

        public NumberingSeriesNextNumberRequest() {}
    }
}
