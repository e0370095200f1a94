/*
 * Pairs a reason text with its database name; the parameterless constructor leaves both properties
 * null.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class AbsenceReason
    {
        public string Database { get; set; }
        public string Reason { get; set; }

        public AbsenceReason(string database, string reason)
            : this()
        {
            Database = database;
            Reason = reason;
        }

        public AbsenceReason()
        {

        }
    }
}
