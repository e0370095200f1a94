/*
 * Carries an AbsenceInformation, held in AbsenceInformationTransportObject, together with the
 * DataBase it belongs to.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using B1Outlook.Shared.Model.Shared;

    public class UpdateAbsenceRegistrationResponse
    {
        public string DataBase { get; set; }

        public AbsenceInformation AbsenceInformationTransportObject { get; set; }

        /// <summary>
        /// Takes the absence object first and dataBase second, the reverse of property order.
        /// </summary>
        public UpdateAbsenceRegistrationResponse(AbsenceInformation absenceInformationTransportObject, string dataBase)
        {
            this.AbsenceInformationTransportObject = absenceInformationTransportObject;
            this.DataBase = dataBase;
        }

        public UpdateAbsenceRegistrationResponse()
        {
        }
    }
}
