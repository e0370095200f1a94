/*
 * IResponse is the common shape of a response: a code, its database and a callback identifier.
 * IResponseDatabaseCardCodeObject pairs a database with a CardCode.
 */
using B1Outlook.Shared.Model.Shared;

namespace B1Outlook.Shared.Model.Response.Objects
{
    public interface IResponse
    {
        string Code { get; set; }
        string DataBase { get; set; }
        CallBackIdentificationObject CallBackIdentificationObject { get; set; }
    }
    public interface IResponseDatabaseCardCodeObject
    {
        string Database { get; set; }
        string CardCode { get; set; }
    }
}
