/*
 * Pairs a database name with its absence reasons. The parameterless constructor does nothing, so a
 * default instance has both properties null.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class AbsenceReasonValidValues
    {
        public string Database { get; set; }
        public List<AbsenceReason> AbsenceReasons { get; set; }
        
        public AbsenceReasonValidValues(string database, List<AbsenceReason> absenceReasons) : this()
        {
            Database = database;
            AbsenceReasons = absenceReasons;
        }

        public AbsenceReasonValidValues()
        {
        }
    }
}
