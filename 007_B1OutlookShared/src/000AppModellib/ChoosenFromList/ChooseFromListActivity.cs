/*
 * Selection row for an activity with an int key, carrying the partner name, remarks, name, notes,
 * dates, recurrence type and activity type. Here the activity type is plain text, not the
 * ActivityTypes enum used by CalendarItem.
 */
using System;
using Common.Interfaces.Model;

namespace Common.Model
{
    public class ChooseFromListActivity : ChooseFromList<int>
    {
        public string BpName { get; set; }
        public string Remarks { get; set; }
        public DateTime AddedDate { get; set; }
        public DateTime StartDate { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
        public RecurrenceType RecurrenceType { get; set; }
        public string ActivityType { get; set; }
        
        /// <summary>
        /// The arguments put name and notes before the two dates, which differs from the order of
        /// the property declarations.
        /// </summary>
        public ChooseFromListActivity(int primaryKey, string bpName, string remarks, string name, string notes, DateTime addedDate, DateTime startDate, RecurrenceType recurrenceType, string activityType) : base(primaryKey)
        {
            BpName = bpName;
            Remarks = remarks;
            Name = name;
            Notes = notes;
            AddedDate = addedDate;
            StartDate = startDate;
            RecurrenceType = recurrenceType;
            ActivityType = activityType;
        }
    }
}
