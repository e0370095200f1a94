/*
 * Wraps a list of database name strings; the constructor keeps the caller's list itself, and the
 * empty one leaves DataBases null.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class AbsenceReasonsRequest
    {
        public List<string> DataBases { get; set; }

        public AbsenceReasonsRequest(List<string> dataBases)
        {
            DataBases = dataBases;
        }

        public AbsenceReasonsRequest()
        {
        }
    }
}
