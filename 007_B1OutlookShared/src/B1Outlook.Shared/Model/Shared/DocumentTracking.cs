/*
 * Records an e-mail tracked against a code in a database: when it was received and tracked, who
 * tracked it, given as both an address and a B1Employee, the contact information, and the mail's
 * subject and body.
 */
using System;

namespace Common.Model
{
	public class DocumentTracking
	{
		public string Database { get; set; }
		public string Code { get; set; }
		public DateTime ReceivedDate { get; set; }
		public string TrackedByEmail { get; set; }
		public DateTime TrackedDate { get; set; }
		public ContactInformation ContactInformation { get; set; }
		public string EmailSubject { get; set; }
		public string EmailBody { get; set; }
		public B1Employee TrackedByEmployee { get; set; }

		/// <summary>
		/// TrackedByEmail and TrackedByEmployee are set independently; nothing here ties one to the
		/// other.
		/// </summary>
		public DocumentTracking(string database, string code, DateTime receivedDate, string trackedByEmail, DateTime trackedDate, ContactInformation contactInformation, string emailSubject, string emailBody, B1Employee trackedByEmployee)
		{
			Database = database;
			Code = code;
			ReceivedDate = receivedDate;
			TrackedByEmail = trackedByEmail;
			TrackedDate = trackedDate;
			ContactInformation = contactInformation;
			EmailSubject = emailSubject;
			EmailBody = emailBody;
			TrackedByEmployee = trackedByEmployee;
		}
		
		public DocumentTracking()
		{
		}
	}
}
