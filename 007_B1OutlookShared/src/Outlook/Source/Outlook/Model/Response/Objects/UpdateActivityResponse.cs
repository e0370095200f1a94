/*
 * Holds an activity's Code with a DataBase and a CallBackIdentificationObject, the shape shared by
 * the IResponse classes here.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using B1Outlook.Shared.Model.Shared;

    public class UpdateActivityResponse : IResponse
    {
        public string Code { get; set; }

        public string DataBase { get; set; }

        public CallBackIdentificationObject CallBackIdentificationObject { get; set; }

        /// <summary>
        /// Order is code, then database; both are strings, so a swap compiles unnoticed.
        /// </summary>
        public UpdateActivityResponse(string code, string database, CallBackIdentificationObject callBackIdentificationObject)
        {
            this.Code = code;
            this.DataBase = database;
            this.CallBackIdentificationObject = callBackIdentificationObject;
        }

        public UpdateActivityResponse()
        {
        }
    }
}
