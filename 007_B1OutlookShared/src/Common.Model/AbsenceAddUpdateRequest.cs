/*
 * Carries an absence record, the name of the database it targets and callback identification
 * together as one request, with its transfer type set to Absence when it is built.
 */
namespace Common.Model
{
    public class AbsenceAddUpdateRequest : ISingleDatabaseRequest
    {
        public string DatabaseToWorkWith
        { get; set; }

        public AbsenceInformation TransportObject
        { get; set; }

        public CallBackIdentificationObject CallBackIdentificationObject
        { get; set; }

        public TransferDataType TransferType
        { get; set; }

        /// <summary>
        /// Chains to the parameterless constructor, so TransferType is already Absence before the
        /// three given values are stored.
        /// </summary>
        public AbsenceAddUpdateRequest(string database, AbsenceInformation transportObject, CallBackIdentificationObject callBackIdentificationObject)
            : this()
        {
            TransportObject = transportObject;
            CallBackIdentificationObject = callBackIdentificationObject;
            DatabaseToWorkWith = database;
        }

        public AbsenceAddUpdateRequest()
        {
            // Both constructors run this line, so every new instance starts as Absence; the setter
            // can still change it later.
            TransferType = TransferDataType.Absence;
        }
    }
}
