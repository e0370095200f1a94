/*
 * Constant error code strings, each a BOYX_ prefix with a two-digit suffix.
 */
namespace B1Outlook.Shared.Model
{
    public struct ErrorCodes
    {
        public const string NoUserNameOrPasswordProvided = "BOYX_01";
        public const string ActivityNotFound = "BOYX_02";
        public const string UserNotConnectedToAnEmployeeInSbo = "BOYX_03";
    }
}
