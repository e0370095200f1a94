/*
 * Wraps a list of ServiceCallOrigin items in ServiceCallOrigins; the empty constructor leaves it
 * null, and the other keeps the caller's list reference uncopied.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using System.Collections.Generic;

    using B1Outlook.Shared.Model.Shared;

    public class ServiceCallOriginsResponse
    {
        public List<ServiceCallOrigin> ServiceCallOrigins { get; set; }

        public ServiceCallOriginsResponse(List<ServiceCallOrigin> serviceCallOrigins)
        {
            this.ServiceCallOrigins = serviceCallOrigins;
        }

        public ServiceCallOriginsResponse()
        {
        }
    }
}
