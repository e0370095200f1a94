/*
 * Checks a user's SAP login by resolving connection details from the username, password, database
 * and API key, then running a connection test. Any failure comes back as an unsuccessful response
 * rather than as an exception.
 */
using B1Connector.Interface.Model;
using B1Connector.Shared;
using B1Connector.Shared.Control;
using B1Outlook.Shared.Model.Request.Objects;
using B1Outlook.Shared.Model.Response.Objects;
using Connector.Web.Shared.Model;

namespace B1Outlook.Server.Control
{
    public class TestUserInformation
    {
        public static TestUserInformationResponse ValidateUserInformation(HeaderPacket request, TestUserInformationRequest userInformation)
        {
            try
            {
                SapConnectionInformation info = SubscriptionController.GetConnectionInformationFromUserAndDatabase(userInformation.Username, userInformation.Password, userInformation.Database, request.ApiKey);
                DiApiWorkerController.Instance.TestConnection(info);
            }
            catch (System.Exception exc)
            {
                // A ServerException supplies its own description and error code to the caller. Any
                // other exception is reported through its full ToString() text, with an empty
                // code.
                if (exc is ServerException)
                {
                    ServerException serEx = (ServerException) exc;

                   return new TestUserInformationResponse(false, serEx.Description, serEx.ErrorCode,
                        userInformation.Database);
                }
                return new TestUserInformationResponse(false, exc.ToString(), string.Empty, userInformation.Database);
            }

           // The success response leaves the database empty, while both failure responses echo it
           // back.
           return new TestUserInformationResponse(true, string.Empty, string.Empty, string.Empty);

        }
    }

}
