/*
 * Asks one database to move the activity with the given code to a new date and time. It carries
 * only the code and the new value, not the whole activity; the chained constructor sets the
 * UpdateDateAndTimeActivityRequest tag.
 */
using System;
using Common.Interfaces.Model;

namespace Common.Model
{
    public class UpdateDateAndTimeActivityRequest : ISingleDatabaseRequest
    {
        public TransferDataType TransferType { get; set; }

        #region ISingleDatabaseRequest Members

        public string DatabaseToWorkWith { get; set; }

        #endregion

        public int ActivityCode { get; set; }

        public DateTime NewDateAndTime { get; set; }

        public UpdateDateAndTimeActivityRequest(string databaseToWorkWith, int activityCode, DateTime newDateAndTime) : this()
        {
            DatabaseToWorkWith = databaseToWorkWith;
            ActivityCode = activityCode;
            NewDateAndTime = newDateAndTime;
        }

        public UpdateDateAndTimeActivityRequest()
        {
            TransferType = TransferDataType.UpdateDateAndTimeActivityRequest;
        }
    }
}
