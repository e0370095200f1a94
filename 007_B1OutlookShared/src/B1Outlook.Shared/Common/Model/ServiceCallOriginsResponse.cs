/*
 * Wraps a list of ServiceCallOrigin items; the constructor stores the caller's list reference, not
 * a copy, and the parameterless one leaves it null.
 */
using System.Collections.Generic;

namespace Common.Model
{
    public class ServiceCallOriginsResponse
    {
        public List<ServiceCallOrigin> ServiceCallOrigins { get; set; }

        public ServiceCallOriginsResponse(List<ServiceCallOrigin> serviceCallOrigins)
        {
            ServiceCallOrigins = serviceCallOrigins;
        }

        public ServiceCallOriginsResponse()
        {
        }
    }
}
