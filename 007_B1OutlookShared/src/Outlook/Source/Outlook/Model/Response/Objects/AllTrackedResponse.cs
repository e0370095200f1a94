/*
 * Flat record of fourteen settable properties for one tracked item: email id, user email, creator,
 * subject and dates, a BpCode with ContactCode and ContactEmail, and a linked object given by
 * ObjectType, primary key and number. TopTrackingResponse holds lists of it.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using System;

    public class AllTrackedResponse
    {
        public string Code { get; set; }

        public string EmailId { get; set; }

        public string UserEMail { get; set; }

        public string CreatedBy { get; set; }

        public string Database { get; set; }

        public DateTime TrackedDate { get; set; }

        public DateTime Recieved { get; set; }

        public string BpCode { get; set; }

        public int ContactCode { get; set; }

        public string ContactEmail { get; set; }

        public string Subject { get; set; }

        public ObjectType LinkedObjectType { get; set; }

        public string LinkedObjectPrimaryKey { get; set; }

        public string LinkedObjectNumber { get; set; }

        /// <summary>
        /// Arguments map one-to-one to properties in declaration order. trackedDate and recieved
        /// are adjacent DateTime values and most of the rest are strings, so a swapped pair
        /// compiles and lands in the wrong property.
        /// </summary>
        public AllTrackedResponse(string code, string emailId, string userEMail, string createdBy, string database, DateTime trackedDate, DateTime recieved, string bpCode, int contactCode, string contactEmail, string subject, ObjectType linkedObjectType, string linkedObjectPrimaryKey, string linkedObjectNumber)
        {
            this.Code = code;
            this.EmailId = emailId;
            this.UserEMail = userEMail;
            this.CreatedBy = createdBy;
            this.Database = database;
            this.TrackedDate = trackedDate;
            this.Recieved = recieved;
            this.BpCode = bpCode;
            this.ContactCode = contactCode;
            this.ContactEmail = contactEmail;
            this.Subject = subject;
            this.LinkedObjectType = linkedObjectType;
            this.LinkedObjectPrimaryKey = linkedObjectPrimaryKey;
            this.LinkedObjectNumber = linkedObjectNumber;

        }

        /// <summary>
        /// Leaves strings null, both dates at DateTime.MinValue, ContactCode at 0 and
        /// LinkedObjectType at its zero value.
        /// </summary>
        public AllTrackedResponse()
        {
        }
    }
}
