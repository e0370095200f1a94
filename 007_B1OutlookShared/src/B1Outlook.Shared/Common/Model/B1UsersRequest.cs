/*
 * Holds a list of database name strings; the empty constructor leaves DataBases null until it is
 * set.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class B1UsersRequest
    {
        public List<string> DataBases { get; set; }

        public B1UsersRequest(List<string> dataBases)
        {
            DataBases = dataBases;
        }

        public B1UsersRequest()
        {
        }
    }
}
