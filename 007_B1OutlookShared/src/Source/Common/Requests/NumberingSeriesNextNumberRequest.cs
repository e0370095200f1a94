/*
 * Asks one database for the next number in a numbering series. Both constructors set the
 * NumberingSeriesNextNumberRequest tag, because the two-argument one chains to the parameterless
 * one.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class NumberingSeriesNextNumberRequest : ISingleDatabaseRequest
    {
        public TransferDataType TransferType { get; set; }

        public string DatabaseToWorkWith { get; set; }

        public int NumberingSeries { get; set; }

        public NumberingSeriesNextNumberRequest(string databaseToWorkWith, int numberingSeries) : this()
        {
            DatabaseToWorkWith = databaseToWorkWith;
            NumberingSeries = numberingSeries;
        }

        public NumberingSeriesNextNumberRequest()
        {
            TransferType = TransferDataType.NumberingSeriesNextNumberRequest;
        }
    }
}
