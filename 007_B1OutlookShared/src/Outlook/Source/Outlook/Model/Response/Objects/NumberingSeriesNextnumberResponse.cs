/*
 * Holds a numbering series' next number with its prefix, suffix and digit width, and builds the
 * formatted number from them.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    public class NumberingSeriesNextnumberResponse : B1Data
    {
        public string DataBase { get; set; }

        public string PreFix { get; set; }

        public string NextNumber { get; set; }

        public string Suffix { get; set; }

        public int NumberSize { get; set; }

        public NumberingSeriesNextnumberResponse(string dataBase, string preFix, string nextNumber, string suffix, int numberSize)
        {
            this.DataBase = dataBase;
            this.PreFix =  preFix;
            this.NextNumber = nextNumber;
            this.Suffix = suffix;
            this.NumberSize = numberSize;
        }
        public NumberingSeriesNextnumberResponse()
        {
        }

        /// <summary>
        /// Joins PreFix, the zero-padded NextNumber and Suffix: "Q", "42", NumberSize 5 and "" give
        /// "Q00042". A null PreFix or Suffix adds nothing.
        /// </summary>
        public string NextAutoNumber()
        {
            return this.PreFix + this.Padding + this.Suffix;
        }

        private string Padding
        {
            get
            {
                // PadLeft never truncates, so "123456" with NumberSize 4 stays "123456". A null
                // NextNumber throws NullReferenceException, and a negative NumberSize throws
                // ArgumentOutOfRangeException.
                return this.NextNumber.PadLeft(this.NumberSize, '0');
            }
        }
    }
}
