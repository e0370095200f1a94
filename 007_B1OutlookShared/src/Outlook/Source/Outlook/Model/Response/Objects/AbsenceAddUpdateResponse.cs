/*
 * Holds a Code, a DataBase name and a CallBackIdentificationObject as settable properties, filled
 * by the three-argument constructor or one by one after the empty one.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using B1Outlook.Shared.Model.Shared;

    public class AbsenceAddUpdateResponse : IResponse
    {
        public string Code { get; set; }

        public string DataBase { get; set; }

        public CallBackIdentificationObject CallBackIdentificationObject { get; set; }

        /// <summary>
        /// Takes code before dataBase; both are strings, so a swapped call still compiles.
        /// </summary>
        public AbsenceAddUpdateResponse(string code, string dataBase, CallBackIdentificationObject callBackIdentificationObject)
        {
            this.Code = code;
            this.DataBase = dataBase;
            this.CallBackIdentificationObject = callBackIdentificationObject;
        }

        public AbsenceAddUpdateResponse()
        {
        }
    }
}
