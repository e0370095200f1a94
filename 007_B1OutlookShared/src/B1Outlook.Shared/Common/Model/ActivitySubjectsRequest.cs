/*
 * Holds a list of database name strings; the one-argument constructor keeps the passed list, while
 * the empty constructor leaves DataBases null.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class ActivitySubjectsRequest
    {
        public List<string> DataBases { get; set; }

        public ActivitySubjectsRequest(List<string> dataBases)
        {
            DataBases = dataBases;
        }

        public ActivitySubjectsRequest()
        {
        }
    }
}
