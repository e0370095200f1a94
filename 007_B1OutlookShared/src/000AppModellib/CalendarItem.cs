/*
 * Models a calendar activity with its schedule, reminder, recurrence, attendees, codes and
 * database, and defines value equality over a chosen subset of those fields. Equals and
 * GetHashCode both read the trimmed Subject and Content. Content is compared and hashed with CR
 * and LF removed, so texts that differ only in line breaks count as equal and hash alike.
 * SelectiveStringComparer supplies that line-break-blind comparison, and the == and != operators
 * route through the same Equals, so all three agree.
 */
using System;
using System.Collections.Generic;
using Elderix.Utilities.Serialization;
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model
{
    public class CalendarItem : IEquatable<CalendarItem>, ICalendarItem
    {
        private string _subject;
        private string _content;

        // ReSharper disable once MemberCanBePrivate.Global
        public CalendarItem(string subject, string content, DateTime lastUpdated, DateTime startTime, DateTime endTime, bool isAllDay,
            string privacy, bool hasReminder, int reminderInMinutes, CalendarPriority priority, IRecurrencePattern recurrencePattern,
            int code, ActivityTypes activityType, string cardCode, bool closed, string database, int assignToUser, int assignToEmployee) : this()
        {
            // Writes the backing fields directly and skips the setters' null-to-empty mapping; the
            // getters still turn a stored null into an empty string. The constructor chains to
            // this(), so Properties still gets its empty list.
            _subject = subject;
            _content = content;
            LastUpdated = lastUpdated;
            StartTime = startTime;
            EndTime = endTime;
            IsAllDay = isAllDay;
            Privacy = privacy;
            HasReminder = hasReminder;
            ReminderInMinutes = reminderInMinutes;
            Priority = priority;
            RecurrencePattern = recurrencePattern;
            Code = code;
            ActivityType = activityType;
            CardCode = cardCode;
            Closed = closed;
            Database = database;
            AssignToUser = assignToUser;
            AssignToEmployee = assignToEmployee;
        }

        public CalendarItem()
        {
            // Every construction path starts with an empty Properties list, while Attendees,
            // Categories and Exceptions are left null.
            Properties = new List<ICalendarProperty>();
        }

        public DateTime LastUpdated { get; set; }
        public string Subject
        {
            // A read trims whitespace and maps null to an empty string, so a stored " Call " reads
            // as "Call". Equality and hashing both see this trimmed value.
            get => _subject?.Trim() ?? "";
            set => _subject = value ?? "";
        }
        public string Content
        {
            get => _content?.Trim() ?? "";
            set => _content = value ?? "";
        }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public bool IsAllDay { get; set; }
        public string Privacy { get; set; }
        public string Location { get; set; }
        [JsonConverter(typeof(ConcreteTypeConverter<ICalendarAttendee, CalendarAttendee>))]
        public List<ICalendarAttendee> Attendees { get; set; }
        [JsonConverter(typeof(ConcreteTypeConverter<CalendarAttendee>))]
        public ICalendarAttendee Organizer { get; set; }
        [JsonConverter(typeof(ConcreteTypeConverter<ICalendarProperty, CalendarProperty>))]
        public List<ICalendarProperty> Properties { get; set; }
        public List<string> Categories { get; set; }
        public string TimezoneId { get; set; }
        public string Uid { get; set; }
        public DateTime RecurrenceId { get; set; }
        public List<ICalendarItem> Exceptions { get; set; }
        public bool HasReminder { get; set; }
        /// <summary>
        /// False when no pattern is set or when the pattern's RecurrenceType is None.
        /// </summary>
        public bool IsRecurring => RecurrencePattern != null && RecurrencePattern.RecurrenceType != RecurrenceType.None;
        public int ReminderInMinutes { get; set; }
        public CalendarPriority Priority { get; set; }
        [JsonConverter(typeof(ConcreteTypeConverter<RecurrencePattern>))]
        public IRecurrencePattern RecurrencePattern { get; set; }
        public int Code { get; set; }
        public string CardCode { get; set; }
        public ActivityTypes ActivityType { get; set; }
        public bool Closed { get; set; }
        public string Database { get; set; }
        public int AssignToUser { get; set; }
        public int AssignToEmployee { get; set; }

        /// <summary>
        /// Content, attendees and the recurrence pattern are left out of this one-line summary.
        /// </summary>
        public override string ToString()
        {
            return $"[{Code}]({StartTime}-{EndTime}): {Subject} || IsAllDay: {IsAllDay}; Privacy: {Privacy}; " +
                   $"HasReminder: {HasReminder}; ReminderInMinutes: {ReminderInMinutes}; Priority: {Priority}; " +
                   $"CardCode: {CardCode}; ActivityType: {ActivityType}; Closed: {Closed}; Database: {Database}";
        }

        /// <summary>
        /// LastUpdated, Location, attendees, organizer, properties, categories, HasReminder,
        /// CardCode, Uid, TimezoneId and the assignment fields have no effect on the result.
        /// </summary>
        public bool Equals(CalendarItem other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Subject uses ordinal equality, while Content uses SelectiveStringComparer, so
            // "a\r\nb" and "ab" match. RecurrencePattern goes through object.Equals: two null
            // patterns match, and otherwise the pattern's own Equals decides.
            return
                string.Equals(Subject, other.Subject) &&
                new SelectiveStringComparer().Equals(Content, other.Content) &&
                StartTime.Equals(other.StartTime) &&
                EndTime.Equals(other.EndTime) &&
                IsAllDay == other.IsAllDay &&
                Privacy == other.Privacy &&
                IsRecurring == other.IsRecurring &&
                ReminderInMinutes == other.ReminderInMinutes &&
                Priority == other.Priority &&
                Code == other.Code &&
                ActivityType == other.ActivityType &&
                Closed == other.Closed &&
                Database == other.Database &&
                Equals(RecurrencePattern, other.RecurrencePattern);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // This is an exact runtime type check, so an instance of a derived class never equals
            // a CalendarItem, even when every field matches.
            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((CalendarItem)obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiply-and-xor steps wrap around on overflow instead of
            // throwing in a checked build.
            unchecked
            {
                // Only fields that Equals also compares are hashed, so equal items get equal
                // hashes. The null branches cannot fire for Subject or Content, because their
                // getters never return null.
                var hashCode = Subject != null ? Subject.GetHashCode() : 1;
                // CR and LF are removed before hashing to mirror SelectiveStringComparer, so
                // "a\r\nb" and "ab" hash alike just as they compare alike.
                hashCode = (hashCode * 397) ^ (Content != null ? Content.Replace("\r", "").Replace("\n", "").GetHashCode() : 1);
                hashCode = (hashCode * 397) ^ StartTime.GetHashCode();
                hashCode = (hashCode * 397) ^ EndTime.GetHashCode();
                hashCode = (hashCode * 397) ^ IsRecurring.GetHashCode();
                hashCode = (hashCode * 397) ^ ReminderInMinutes;
                hashCode = (hashCode * 397) ^ (int)Priority;
                hashCode = (hashCode * 397) ^ Code.GetHashCode();
                hashCode = (hashCode * 397) ^ (int)ActivityType;
                hashCode = (hashCode * 397) ^ Closed.GetHashCode();
                hashCode = (hashCode * 397) ^ (Database != null ? Database.GetHashCode() : 1);
                return hashCode;
            }
        }

        /// <summary>
        /// Static object.Equals handles a null on either side before calling the virtual Equals:
        /// two nulls are equal, and a single null is not.
        /// </summary>
        public static bool operator ==(CalendarItem left, CalendarItem right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(CalendarItem left, CalendarItem right)
        {
            return !Equals(left, right);
        }
    }

    /// <summary>
    /// Skips every character listed in ignoreChars (CR and LF by default) and compares the
    /// remaining characters in order, ordinally.
    /// </summary>
    public sealed class SelectiveStringComparer : IEqualityComparer<string>
    {
        private readonly string _ignoreChars;

        public SelectiveStringComparer(string ignoreChars = "\r\n") => _ignoreChars = ignoreChars;

        public bool Equals(string x, string y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            // Two cursors walk x and y independently. Comparing "a\r\nb" with "ab": both match at
            // 'a', x skips CR and LF to reach 'b', which matches y's 'b', and then both run out
            // together, giving true. Empty strings and strings made only of ignored characters all
            // equal one another.
            for (int i = 0, j = 0; ; i++, j++)
            {
                // i and j are iterators for s1 and s2, respectively
                // Advance each iterator past any ignorable characters
                for (; i < x.Length && _ignoreChars.IndexOf(x[i]) != -1; i++)
                    ;
                for (; j < y.Length && _ignoreChars.IndexOf(y[j]) != -1; j++)
                    ;

                if (i >= x.Length)
                {
                    // We're at the end of x; success iff at the end of y
                    return (j >= y.Length);
                }

                if (j >= y.Length)
                {
                    // We're at the end of y and not x
                    return false;
                }

                // Both iterators are pointing at non-ignorable characters, compare them
                if (x[i] != y[j])
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// This throws, so the comparer is usable only through Equals and not in hash-based
        /// collections; CalendarItem.GetHashCode strips line breaks itself instead.
        /// </summary>
        public int GetHashCode(string obj) => throw new NotSupportedException();
    }
}
