/*
 * Wraps a list of B1User items as Users; the parameterless constructor leaves the list null.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class B1UsersResponse
    {
        public List<B1User> Users { get; set; }

        public B1UsersResponse(List<B1User> users)
        {
            Users = users;
        }

        public B1UsersResponse()
        {
        }
    }
}
