/*
 * Wraps a list of result values; the parameterless constructor leaves Values null.
 */
using System.Collections.Generic;

namespace ServerComponent.Worker.Control
{
	public class BaseResponse<T>
	{
		public List<T> Values { get; set; }

		public BaseResponse(List<T> values)
			: this()
		{
			Values = values;
		}

		public BaseResponse()
		{
		}
	}
}
