/*
 * General IResponse carrier with Code, DataBase and CallBackIdentificationObject; it has only an
 * empty constructor, so it is filled through setters.
 */
namespace B1Outlook.Shared.Model.Response.Objects
{
    using B1Outlook.Shared.Model.Shared;
    public class Response : IResponse
    {
        public string Code { get; set; }

        public string DataBase { get; set; }

        public CallBackIdentificationObject CallBackIdentificationObject { get; set; }

        public Response()
        {
        }
    }
}
