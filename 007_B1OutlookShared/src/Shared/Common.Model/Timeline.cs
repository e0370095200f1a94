/*
 * Holds one timeline entry: its date, description, creator, status and object kind, plus its key
 * and number. The key and number are stored as strings whatever the kind.
 */
using System;

namespace Common.Model
{
    /// <summary>
    /// One entry of a business partner's timeline (a document, payment or activity).
    /// </summary>
    public class Timeline
    {
        public DateTime Date { get; set; }
        public string Description { get; set; }
        public string CreatedBy { get; set; }
        public string PrimaryKey { get; set; }
        public string Number { get; set; }
        public ObjectType ObjectType { get; set; }
        public string Status { get; set; }

        public Timeline(DateTime date, string description, string createdBy, string primaryKey, string number, ObjectType objectType, string status)
        {
            Date = date;
            Description = description;
            CreatedBy = createdBy;
            PrimaryKey = primaryKey;
            Number = number;
            ObjectType = objectType;
            Status = status;
        }

        /// <summary>
        /// Until set, Date stays DateTime.MinValue, ObjectType stays default(ObjectType) and all
        /// strings stay null.
        /// </summary>
        public Timeline()
        {
        }
    }
}
