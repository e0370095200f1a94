/*
 * Describes an activity's data: its kind as ActivityTypes flags, partner and contact, start, end
 * and contact times, linked document, meeting address, recurrence, reminder, attachments and UDF
 * changes.
 */
using System;
using System.Collections.Generic;
using Common.Model;

namespace Common.Interfaces.Model
{
    public interface IActivityTransportObject
    {
        string Database { get; set; }
        /// <summary>
        /// ActivityTypes is a [Flags] enum, so this value may combine several kinds, for example
        /// Call and Meeting.
        /// </summary>
        ActivityTypes Activity { get; set; }
        int ActivityCode { get; set; }
        List<IAttachmentModel> Attachments { get; set; }
        string CardCode { get; set; }
        bool Closed { get; set; }
        int ContactCode { get; set; }
        DateTime ContactDate { get; set; }
        string ContactName { get; set; }
        DateTime ContactTime { get; set; }
        /// <summary>
        /// Content has no setter, so implementations must supply it themselves.
        /// </summary>
        string Content { get; }
        DateTime End { get; set; }
        bool Inactive { get; set; }
        string LinkedDocEntry { get; set; }
        string LinkedDocNum { get; set; }
        ObjectType LinkedDocType { get; set; }
        int LinkedParentNumber { get; set; }
        string LinkedParentType { get; set; }
        IAddress MeetingAddress { get; set; }
        bool Personal { get; set; }
        int PreviousActivityNumber { get; set; }
        int Priority { get; set; }
        IRecurrencePattern RecurrencePattern { get; set; }
        string Remarks { get; set; }
        bool Reminder { get; set; }
        ITimeSpanObject ReminderTime { get; set; }
        ISelectedActivityUserTypeAndId SelectedActivityUserTypeAndId { get; set; }
        DateTime Start { get; set; }
        int Subject { get; set; }
        int Type { get; set; }
        /// <summary>
        /// StartDate, StartTime, EndDate, EndTime, ReminderType and UdfUpdateRequests are get-only,
        /// next to the settable Start, End and ReminderTime. Each implementation decides how these
        /// relate.
        /// </summary>
        DateTime StartDate { get; }
        DateTime StartTime { get; }
        DateTime EndDate { get; }
        DateTime EndTime { get; }
        ReminderType ReminderType { get; }
        List<IUdfEx> UdfUpdateRequests { get; }
    }
}
