/*
 * Builds a request tagged TransferDataType.Absence that targets a single database. The database
 * constructor chains to the parameterless one, so the tag is set either way.
 */
using System.Security.Principal;
using Common.Model;
 
namespace Common.Model
{
    public class AbsenceRequest : ISingleDatabaseRequest
    {
        public AbsenceRequest(string database)
            : this()
        {
            this.DatabaseToWorkWith = database;
        }

        public AbsenceRequest()
        {
            this.TransferType = TransferDataType.Absence;
        }

        public string DatabaseToWorkWith { get; set; }

        public TransferDataType TransferType { get; set; }
    }
}
