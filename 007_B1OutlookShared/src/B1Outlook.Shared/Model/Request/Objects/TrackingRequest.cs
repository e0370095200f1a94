/*
 * Describes one tracked email, linking it to a business partner, a contact and optionally a B1
 * object. Tables.Tracking holds a field name for every property here except Database. Both full
 * constructors set TrackedDate themselves instead of taking it as an argument.
 */
using System;
using B1Outlook.Shared.Model.Response.Objects;

namespace B1Outlook.Shared.Model.Request.Objects
{
    public class TrackingRequest
    {
        public string UserEmail { get; set; }
        public string Database { get; set; }
        public string EmailGuid { get; set; }
        public DateTime TrackedDate { get; set; }
        public DateTime Recieved { get; set; }
        public string BpCode { get; set; }
        public int ContactCode { get; set; }
        public string ContactEmail { get; set; }
        public string Subject { get; set; }
        public string EmailBody { get; set; }

        public ObjectType LinkedObjectType { get; set; }
        public string LinkedObjectPrimaryKey { get; set; }


        public TrackingRequest(string userEmail, string database, string emailGuid, DateTime recieved, string bpCode, int contactCode, string contactEmail, string subject, string emailBody, ObjectType linkedObjectType, string linkedObjectPrimaryKey)
        {
            UserEmail = userEmail;
            Database = database;
            EmailGuid = emailGuid;
            // DateTime.Today gives the local date at midnight, so all requests built on the same
            // day share one TrackedDate regardless of the hour.
            TrackedDate = DateTime.Today;
            Recieved = recieved;
            BpCode = bpCode;
            ContactCode = contactCode;
            ContactEmail = contactEmail;
            Subject = subject;
            EmailBody = emailBody;
            LinkedObjectType = linkedObjectType;
            LinkedObjectPrimaryKey = linkedObjectPrimaryKey;
        }

        /// <summary>
        /// Without the link arguments, LinkedObjectType stays ObjectType.None (0) and
        /// LinkedObjectPrimaryKey stays null.
        /// </summary>
        public TrackingRequest(string userEmail, string database, string emailGuid, DateTime recieved, string bpCode, int contactCode, string contactEmail, string subject, string emailBody)
        {
            UserEmail = userEmail;
            Database = database;
            EmailGuid = emailGuid;
            TrackedDate = DateTime.Today;
            Recieved = recieved;
            BpCode = bpCode;
            ContactCode = contactCode;
            ContactEmail = contactEmail;
            Subject = subject;
            EmailBody = emailBody;
        }

        /// <summary>
        /// Sets nothing, so TrackedDate holds DateTime.MinValue until it is assigned.
        /// </summary>
        public TrackingRequest()
        {
        }
    }
}
