/*
 * Holds one row of the TraceLog table as read back by TraceLogDbHelper, with display names looked
 * up in UtilitiesResource. Message carries the stored XML text.
 */
namespace Elderix.Utilities.v45.Diagnostics
{
    using Elderix.Utilities.v45.Properties;
    using System;
    using System.ComponentModel.DataAnnotations;

    public class TraceLog
    {
        [Display(Name = "Id", ResourceType = typeof(UtilitiesResource))]
        public long Id { get; set; }

        /// <summary>
        /// Taken from the first Error/ErrorId node in the message XML; it is null when there is no
        /// such node.
        /// </summary>
        [Display(Name = "ErrorId", ResourceType = typeof(UtilitiesResource))]
        public string ErrorId { get; set; }

        [Display(Name = "Type", ResourceType = typeof(UtilitiesResource))]
        public string Type { get; set; }

        [Display(Name = "Source", ResourceType = typeof(UtilitiesResource))]
        public string Source { get; set; }

        [Display(Name = "Date", ResourceType = typeof(UtilitiesResource))]
        public DateTime Date { get; set; }

        [Display(Name = "Message", ResourceType = typeof(UtilitiesResource))]
        public string Message { get; set; }

        /// <summary>
        /// The exception message inside the XML if there is one, otherwise the whole text of the
        /// Message node.
        /// </summary>
        [Display(Name = "TextMessage", ResourceType = typeof(UtilitiesResource))]
        public string TextMessage { get; set; }

        [Display(Name = "ThreadId", ResourceType = typeof(UtilitiesResource))]
        public int ThreadId { get; set; }

        [Display(Name = "Username", ResourceType = typeof(UtilitiesResource))]
        public string Username { get; set; }
    }
}
