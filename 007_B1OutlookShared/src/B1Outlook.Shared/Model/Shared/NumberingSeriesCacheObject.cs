/*
 * Groups the numbering series of one database with a map from DocumentType to an int default, as a
 * B1Data result.
 */
using System.Collections.Generic;

namespace Common.Model
{
	public class NumberingSeriesCacheObject : B1Data
    {
        public string DataBase { get; set; }
		/// <summary>
		/// Keyed by DocumentType. Reading a type that is not in the map through the indexer throws
		/// KeyNotFoundException.
		/// </summary>
		public Dictionary<DocumentType, int> DefaultNumberingSeriesForBpType { get; set; }
        public List<NumberingSeries> NumberingSeries { get; set; }

        public NumberingSeriesCacheObject(string dataBase, Dictionary<DocumentType, int> defaultNumberingSeriesForBpType, List<NumberingSeries> numberingSeries)
        {
            DataBase = dataBase;
            DefaultNumberingSeriesForBpType = defaultNumberingSeriesForBpType;
            NumberingSeries = numberingSeries;
        }
        
        public NumberingSeriesCacheObject()
        {
        }
    }
}
