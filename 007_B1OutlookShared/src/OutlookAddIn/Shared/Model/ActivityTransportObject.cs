/*
 * Carries one activity between the add-in and the business system as a serializable object,
 * holding the raw fields plus views computed from them. Content is stored with bare carriage
 * returns and handed out with CR-LF pairs. DaysOverdue, Title and AssignedToCode are worked out
 * again on each read. The JsonIgnore members repackage Start, End, the reminder and Udfs for the
 * DI API. GetAsAppointmentModel turns the activity into an appointment using format text from the
 * caller, and it needs ReminderTime to be set first, which the full constructor does but the
 * parameterless one does not.
 */
using System;
using System.Collections.Generic;
using Elderix.Utilities.Serialization;
using Common.Converters;
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model
{
    public class ActivityTransportObject : IActivityTransportObject
    {
        /// <summary>
        /// Holds Content with each CR-LF pair collapsed to a single carriage return; null stays
        /// null.
        /// </summary>
        private string _content;

        public ActivityTypes Activity { get; set; }
        public int ActivityCode { get; set; }
        [JsonConverter(typeof(ConcreteTypeConverter<IAttachmentModel, AttachmentModel>))]
        public List<IAttachmentModel> Attachments { get; set; }
        public string CardCode { get; set; }
        public string CardName { get; set; }
        public bool Closed { get; set; }
        public int ContactCode { get; set; }
        public string ContactName { get; set; }
        /// <summary>
        /// Round trip: setting "a\r\nb" stores "a\rb", and reading gives "a\r\nb" back. A lone line
        /// feed passes through both directions unchanged, while a lone carriage return comes back
        /// as a CR-LF pair.
        /// </summary>
        public string Content
        {
            get
            {
                return _content?.Replace("\r", "\r\n");
            }
            set
            {
                _content = value?.Replace("\r\n", "\r");
            }
        }
        public string Database { get; set; }

        /// <summary>
        /// Returns the activity number as text, so a new activity with code 0 shows as "0".
        /// </summary>
        public string GetPrimaryDisplayedValue()
        {
            return ActivityCode.ToString();
        }

        public DateTime Start { get; set; }
        public DateTime End { get; set; }
        public string LinkedDocEntry { get; set; }
        public string LinkedDocNum { get; set; }
        public ObjectType LinkedDocType { get; set; }
        public string LinkedParentType { get; set; }
        public int LinkedParentNumber { get; set; }
        public int LinkedParentLine { get; set; }

        /// <summary>
        /// Zero while End is now or later; otherwise the time elapsed since End. For example, an
        /// End two days and three hours ago gives about 2.03:00:00. DateTime.Now is read again for
        /// the returned value, so it is measured a moment after the check.
        /// </summary>
        public TimeSpan DaysOverdue
        {
            get
            {
                var difference = DateTime.Now - End;

                return difference <= TimeSpan.Zero ? TimeSpan.Zero : DateTime.Now - End;
            }
        }

        public string Phone { get; set; }

        public ActivityUpdateSource UpdateSource { get; set; }
        public int PreviousActivityNumber { get; set; }
        public RecurrenceType RecurrenceType { get; set; }
        public string Remarks { get; set; }
        public bool Reminder { get; set; }
        [JsonConverter(typeof(ConcreteTypeConverter<TimeSpanObject>))]
        public ITimeSpanObject ReminderTime { get; set; }

        [JsonConverter(typeof(ConcreteTypeConverter<SelectedActivityUserTypeAndId>))]
        public ISelectedActivityUserTypeAndId SelectedActivityUserTypeAndId { get; set; }
        public int Subject { get; set; }
        public int Type { get; set; }
        [JsonConverter(typeof(ConcreteTypeConverter<RecurrencePattern>))]
        public IRecurrencePattern RecurrencePattern { get; set; }
        [JsonConverter(typeof(ConcreteTypeConverter<IUdfEx, UdfEx>))]
        public List<IUdfEx> Udfs { get; set; }
        public bool Personal { get; set; }
        public bool Inactive { get; set; }
        public int Priority { get; set; }
        public DateTime ContactDate { get; set; }
        public DateTime ContactTime { get; set; }

        /// <summary>
        /// Null when no user is selected; otherwise the selected user's UniqueId.
        /// </summary>
        public string AssignedToCode
        {
            get { return this.SelectedActivityUserTypeAndId?.UniqueId; }
        }

        /// <summary>
        /// Built on each read. Code 0, blank Remarks and CardName X give "New Activity
        /// (Untitled/X)", while code 12, Remarks "Call" and a blank CardName give "Activity 12
        /// (Call)". Whitespace-only Remarks or CardName count as blank.
        /// </summary>
        public string Title
        {
            get
            {
                var title = "";

                if (ActivityCode == 0)
                {
                    title += "New ";
                }
                title += "Activity";
                if (ActivityCode != 0)
                {
                    title += $" {ActivityCode}";
                }
                title += " (";
                if (!string.IsNullOrWhiteSpace(Remarks))
                {
                    title += $"{Remarks}";
                }
                else
                {
                    title += "Untitled";
                }
                if (!string.IsNullOrWhiteSpace(CardName))
                {
                    title += "/" + CardName;
                }
                title += ")";

                return title;
            }
        }

        /// <summary>
        /// True for every activity type except AddressBook.
        /// </summary>
        public bool IsLocationFieldsHidden => Activity != ActivityTypes.AddressBook;

        // The start and end as the DI API's activity takes them (a date and a time each).
        [JsonIgnore]
        public DateTime StartDate => Start.Date;
        /// <summary>
        /// Unlike StartDate, this keeps the full Start value with its date; EndTime does the same
        /// for End.
        /// </summary>
        [JsonIgnore]
        public DateTime StartTime => Start;
        [JsonIgnore]
        public DateTime EndDate => End.Date;
        [JsonIgnore]
        public DateTime EndTime => End;

        // ReminderTime is a time span; the DI API gets it in minutes.
        [JsonIgnore]
        public ReminderType ReminderType => ReminderType.Minutes;

        // The user-defined fields to write to the activity.
        [JsonIgnore]
        public List<IUdfEx> UdfUpdateRequests => Udfs;

        /// <summary>
        /// Starts as an empty Address under both constructors, since the initializer runs before
        /// either constructor body.
        /// </summary>
        [JsonConverter(typeof(ConcreteTypeConverter<Address>))]
        public IAddress MeetingAddress { get; set; } = new Address();

        /// <summary>
        /// Copies every field by position. reminderTime is read as seconds and wrapped into a
        /// TimeSpanObject, and LinkedParentLine is always -1 here since no parameter sets it.
        /// UpdateSource is not assigned, and Attachments and Udfs keep whatever list, or null, the
        /// caller passes.
        /// </summary>
        public ActivityTransportObject(string database, int activityCode, string cardName, string cardCode, int contactCode, string contactName, ActivityTypes activity, int type, int subject, string remarks, DateTime start, DateTime end, string content, ISelectedActivityUserTypeAndId selectedActivityUserTypeAndId, bool reminder, double reminderTime, bool closed, RecurrenceType recurrenceType, int previousActivityNumber, List<IAttachmentModel> attachments, ObjectType linkedDocType, string linkedDocEntry, string linkedDocNum, List<IUdfEx> udfs, bool personal, bool inactive, int priority, DateTime contactDate, DateTime contactTime, string linkedParentType, int linkedParentNumber, string phone)
        {
            Database = database;
            ActivityCode = activityCode;
            CardName = cardName;
            CardCode = cardCode;
            ContactCode = contactCode;
            ContactName = contactName;

            Activity = activity;
            Type = type;
            Subject = subject;
            Remarks = remarks;

            Start = start;
            End = end;

            Content = content;
            SelectedActivityUserTypeAndId = selectedActivityUserTypeAndId;
            Reminder = reminder;
            ReminderTime = new TimeSpanObject(TimeSpan2.FromSeconds(reminderTime));
            Closed = closed;
            RecurrenceType = recurrenceType;
            PreviousActivityNumber = previousActivityNumber;
            Attachments = attachments;

            LinkedDocType = linkedDocType;
            LinkedDocEntry = linkedDocEntry;
            LinkedDocNum = linkedDocNum;

            Udfs = udfs;

            Personal = personal;
            Inactive = inactive;

            Priority = priority;

            ContactDate = contactDate;
            ContactTime = contactTime;

            LinkedParentType = linkedParentType;
            LinkedParentNumber = linkedParentNumber;
            LinkedParentLine = -1;

            Phone = phone;
        }

        /// <summary>
        /// Defaults for an empty activity: update source B1, no linked document, an empty
        /// attachment list and parent line -1. ReminderTime stays null until it is assigned.
        /// </summary>
        public ActivityTransportObject()
        {
            UpdateSource = ActivityUpdateSource.B1;
            LinkedDocType = ObjectType.RelatedDoc_None;
            Attachments = new List<IAttachmentModel>();
            LinkedParentLine = -1;
        }

        /// <summary>
        /// The first argument is a format string whose {0} receives activitySubjectText, {1} a
        /// newline and {2} activityTypeText; Content is then appended to the result. The
        /// appointment's "by" text is "CardName: Remarks", and its last argument is the reminder
        /// time in minutes, so a 900-second reminder passes 15.
        /// </summary>
        public IAppointmentModel GetAsAppointmentModel(string activitySubjectTypeDescription, string activitySubjectText, string activityTypeText)
        {
            var by = $"{CardName}: {Remarks}";
            var subject = string.Format(activitySubjectTypeDescription, activitySubjectText, Environment.NewLine, activityTypeText);
            subject += Content;
            var duration = ReminderTime.TimeSpan.TotalMinutes;

            return new AppointmentModel(by, subject, Start, End, Reminder, duration);
        }

        /// <summary>
        /// True once LinkedDocType is anything other than RelatedDoc_None.
        /// </summary>
        public bool IsLinkedDocTypeSelected()
        {
            return LinkedDocType != ObjectType.RelatedDoc_None;
        }
    }
}
