/*
 * Holds one activity row as a plain serializable record. The full constructor fills the listed
 * fields, while GetAction and PreExisting are set only through their setters. The empty
 * constructor leaves everything at its default for later assignment.
 */
using System;
using Elderix.Utilities.Serialization;
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model
{
    public class B1Activity : IB1Activity
    {
        /// <summary>
        /// Takes the concrete SelectedActivityUserTypeAndId type, though the property itself
        /// accepts any implementation of the interface.
        /// </summary>
        public B1Activity(int activityCode, int lineNumber, string action, string details, string name, DateTime activityAddedDate, DateTime activityStartDate, DateTime activityStartTime, SelectedActivityUserTypeAndId selectedActivityUserTypeAndId, RecurrenceType recurrenceType, string content)
        {
            ActivityCode = activityCode;
            LineNumber = lineNumber;
            Action = action;
            Details = details;
            Name = name;
            ActivityAddedDate = activityAddedDate;
            ActivityStartDate = activityStartDate;
            ActivityStartTime = activityStartTime;
            SelectedActivityUserTypeAndId = selectedActivityUserTypeAndId;
            RecurrenceType = recurrenceType;
            Content = content;
        }

        public B1Activity()
        {

        }

        public string Action { get; set; }
        public DateTime ActivityAddedDate { get; set; }
        public int ActivityCode { get; set; }
        public DateTime ActivityStartDate { get; set; }
        public DateTime ActivityStartTime { get; set; }
        public string Content { get; set; }
        public string Details { get; set; }
        public string GetAction { get; set; }
        public int LineNumber { get; set; }
        public string Name { get; set; }
        public int PreExisting { get; set; }
        public RecurrenceType RecurrenceType { get; set; }
        /// <summary>
        /// The converter names SelectedActivityUserTypeAndId as the concrete type for this
        /// interface-typed property when JSON is read.
        /// </summary>
        [JsonConverter(typeof(ConcreteTypeConverter<SelectedActivityUserTypeAndId>))]
        public ISelectedActivityUserTypeAndId SelectedActivityUserTypeAndId { get; set; }
    }
}
