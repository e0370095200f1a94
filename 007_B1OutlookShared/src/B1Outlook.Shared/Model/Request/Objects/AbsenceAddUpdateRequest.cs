/*
 * Carries one absence record, the database it targets and a callback identification object, as a
 * plain data holder with settable properties.
 */
using B1Outlook.Shared.Model.Shared;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class AbsenceAddUpdateRequest {
        public string DataBase { get; set; }
        public AbsenceInformation TransportObject { get; set; }
        public CallBackIdentificationObject CallBackIdentificationObject { get; set; }

        /// <summary>
        /// Stores the three arguments as given; none is checked, so a null stays null in its
        /// property.
        /// </summary>
        public AbsenceAddUpdateRequest(string dataBase, AbsenceInformation transportObject,
            CallBackIdentificationObject callBackIdentificationObject)
        {
            TransportObject = transportObject;
            CallBackIdentificationObject = callBackIdentificationObject;
            DataBase = dataBase;
        }

        public AbsenceAddUpdateRequest() {}
    }
}
