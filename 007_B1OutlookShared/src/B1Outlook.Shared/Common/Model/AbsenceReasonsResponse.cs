/*
 * Wraps a list of AbsenceReason items; the constructor stores the given list reference, not a
 * copy, and the parameterless one leaves it null.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class AbsenceReasonsResponse
    {
        public List<AbsenceReason> AbsenceReasons { get; set; }

        public AbsenceReasonsResponse(List<AbsenceReason> absenceReasons)
        {
            AbsenceReasons = absenceReasons;
        }

        public AbsenceReasonsResponse()
        {
        }
    }
}
