/*
 * Generic response holding a list of values; the parameterless constructor leaves the list null.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class BaseResponse<T>
    {
        public List<T> Values { get; set; }

        public BaseResponse(List<T> values) : this()
        {
            Values = values;
        }

        public BaseResponse()
        { }
    }
}
