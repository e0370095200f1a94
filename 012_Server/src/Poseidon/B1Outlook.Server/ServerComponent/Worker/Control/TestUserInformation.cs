/*
 * Checks a user's credentials against a database. It resolves connection details from the user,
 * password, database and API key, then test-connects through the shared worker controller. Every
 * failure becomes a response instead of an exception.
 */
using System;
using System.ServiceModel;
using ServerComponent.Shared.Control;
using ServerComponent.Shared.Model;
using Common.Model;
using Connector.Web.Shared.Model;

namespace ServerComponent.Worker.Control
{
    public static class TestUserInformation
    {
        public static TestUserInformationResponse ValidateUserInformation(HeaderPacket request, TestUserInformationRequest userInformation)
        {
            try
            {

                SapConnectionInformation sapUserInformation = SubscriptionController.GetConnectionInformationFromUserAndDatabase(
                    userInformation.Username,
                    userInformation.Password,
                    userInformation.DatabaseToWorkWith,
                    request.ApiKey);
                // The success return is reached only when both calls finish without throwing.
                DiApiWorkerController.Instance.TestConnection(sapUserInformation);
            }
            catch (ServerException ex)
            {
                //Does not need debug on error
                return new TestUserInformationResponse(false, ex.Description, ex.ErrorCode, userInformation.DatabaseToWorkWith);
            }
            catch (FaultException ex)
            {
                //Does not need debug on error
                return new TestUserInformationResponse(false, ex.Reason.ToString(), ex.Code.ToString(), userInformation.DatabaseToWorkWith);
            }
            catch (Exception ex)
            {
                //Does not need debug on error
                return new TestUserInformationResponse(false, ex.ToString(), string.Empty, userInformation.DatabaseToWorkWith);
            }
            // Success carries no message, code or database. Failures echo the requested database
            // and take the error text and code from the exception; the general catch gives the
            // full exception text and an empty code.
            return new TestUserInformationResponse(true, string.Empty, string.Empty, string.Empty);
        }
    }
}
