/*
 * Result of testing a user's information: a success flag and, on failure, the error message, code
 * and database.
 */
namespace Common.Model
{
    public class TestUserInformationResponse
    {
        public bool Sucess { get; set; }
        public string ErrorMessage { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorDatabase { get; set; }

        public TestUserInformationResponse(bool sucess, string errorMessage, string errorCode, string errorDatabase)
        {
            Sucess = sucess;
            ErrorMessage = errorMessage;
            ErrorCode = errorCode;
            ErrorDatabase = errorDatabase;
        }

        public TestUserInformationResponse()
        {

        }

        /// <summary>
        /// Leaves out Sucess. Message x, code 7 and database D give " | Message: x | Code: 7 |
        /// Database: D", and null parts show as empty text.
        /// </summary>
        public override string ToString()
        {
            return " | Message: " + ErrorMessage + " | Code: " + ErrorCode + " | Database: " + ErrorDatabase;
        }
    }
}
