/*
 * Asks one database for the numbering series of the listed document types. The chained
 * parameterless constructor sets the TransferType tag; the list is stored as given, not copied.
 */
using System.Collections.Generic;
using Common.Interfaces.Model;

namespace Common.Model
{
    public class NumberingSeriesRequest : ISingleDatabaseRequest
    {
        public string DatabaseToWorkWith { get; set; }

        public TransferDataType TransferType { get; set; }

        public List<DocumentType> DocumentTypes { get; set; }

        public NumberingSeriesRequest(string databaseToWorkWith, List<DocumentType> documentTypes) : this()
        {
            DatabaseToWorkWith = databaseToWorkWith;
            DocumentTypes = documentTypes;
        }

        public NumberingSeriesRequest()
        {
            TransferType = TransferDataType.NumberingSeriesRequest;
        }
    }
}
