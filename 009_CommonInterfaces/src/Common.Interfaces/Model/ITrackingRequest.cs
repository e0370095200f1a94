/*
 * Describes a request to track one email against a business partner and contact, with an activity
 * and an optional linked object.
 */
using Common.Model;
using System;

namespace Common.Interfaces.Model
{
    public interface ITrackingRequest : ISingleDatabaseRequest
    {
        string UserEmail { get; set; }
        string EmailGuid { get; set; }
        DateTime TrackedDate { get; set; }
        DateTime Recieved { get; set; }
        string BpCode { get; set; }
        int ContactCode { get; set; }
        string ContactEmail { get; set; }
        string Subject { get; set; }
        string EmailBody { get; set; }
        IActivityTransportObject ActivityTransportObject { get; set; }

        /// <summary>
        /// ObjectType.None is 0, so a request with no link set carries None here.
        /// </summary>
        ObjectType LinkedObjectType { get; set; }
        string LinkedObjectPrimaryKey { get; set; }
    }
}
