/*
 * Describes one numbering series for a document type, holding the prefix, next number, suffix and
 * width used to build the next automatic number.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class NumberingSeries : INumberingSeries
    {
        public int SeriesNumber { get; set; }
        public string SeriesName { get; set; }
        public DocumentType DocumentType { get; set; }
        public bool IsManual { get; set; }
        public string PreFix { get; set; }
        public string NextNumber { get; set; }
        public string Suffix { get; set; }
        public int NumberSize { get; set; }

		public NumberingSeries(int seriesNumber, string seriesName, DocumentType documentType, bool isManual, string preFix, string nextNumber, string suffix, int numberSize)
		{
			SeriesNumber = seriesNumber;
			SeriesName = seriesName;
			DocumentType = documentType;
			IsManual = isManual;
			PreFix = preFix;
			NextNumber = nextNumber;
			Suffix = suffix;
			NumberSize = numberSize;
		}
		
		public NumberingSeries()
		{
		}

		/// <summary>
		/// Pads NextNumber with leading zeros to NumberSize characters. For example, prefix "INV",
		/// next number "42", size 5 and an empty suffix give "INV00042". A NextNumber longer than
		/// NumberSize is kept whole, and a null prefix or suffix adds nothing.
		/// </summary>
		public string NextAutoNumber()
		{
			return PreFix + Padding + Suffix;
		}

		private string Padding => NextNumber.PadLeft(NumberSize, '0');
    }
}
