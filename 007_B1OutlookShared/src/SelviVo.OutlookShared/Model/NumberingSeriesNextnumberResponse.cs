/*
 * Holds the next number of a numbering series with its prefix, suffix and digit width, tagged
 * SalesOpportunityGetNextNumber.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class NumberingSeriesNextnumberResponse : IDataResponse
    {
        public TransferDataType TransferType { get ; set ; }
        public string Database { get; set; }
        public string PreFix { get; set; }
        public string NextNumber { get; set; }
        public string Suffix { get; set; }
        public int NumberSize { get; set; }

        public NumberingSeriesNextnumberResponse(string database, string preFix, string nextNumber, string suffix, int numberSize)
            : this()
        {
            Database = database;
            PreFix = preFix;
            NextNumber = nextNumber;
            Suffix = suffix;
            NumberSize = numberSize;
        }

        public NumberingSeriesNextnumberResponse()
        {
            TransferType = TransferDataType.SalesOpportunityGetNextNumber;
        }
        /// <summary>
        /// Joins PreFix, the padded number and Suffix. For example, SO, 42 padded to 5 digits, and
        /// -X give SO00042-X. A null prefix or suffix adds nothing.
        /// </summary>
        public string NextAutoNumber()
        {
            return PreFix + Padding + Suffix;
        }
        private string Padding
        {
            get
            {
                // Zeros are added only up to NumberSize. A size at or below the length leaves
                // NextNumber unchanged, while a negative size or a null NextNumber throws.
                var result = NextNumber.PadLeft(NumberSize, '0');
                return result;
            }
        }
    }
}
