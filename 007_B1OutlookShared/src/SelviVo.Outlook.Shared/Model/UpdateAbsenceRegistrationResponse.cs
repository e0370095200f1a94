/*
 * Returns an updated absence record with its database name. The record is typed as the concrete
 * AbsenceInformation, so it needs no converter. Neither constructor sets defaults, so an empty
 * instance holds nulls.
 */
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model
{
    public class UpdateAbsenceRegistrationResponse
    {
        public string DataBase { get; set; }
        public AbsenceInformation AbsenceInformationTransportObject { get; set; }

        public UpdateAbsenceRegistrationResponse(AbsenceInformation absenceInformationTransportObject, string dataBase)
        {
            AbsenceInformationTransportObject = absenceInformationTransportObject;
            DataBase = dataBase;
        }
       
        public UpdateAbsenceRegistrationResponse()
        {
           
        }
    }
}
