/*
 * Groups the constant error code strings BOYX_01 to BOYX_05 for missing credentials, missing
 * activities, unlinked employees and missing attachments.
 */
namespace Common.Model
{
    public struct ErrorCodes
    {
        public const string NoUserNameOrPasswordProvided = "BOYX_01";
        public const string ActivityNotFound             = "BOYX_02";
        public const string UserNotConnectedToAnEmployeeInSbo = "BOYX_03";
        public const string AttachmentFileNotFound            = "BOYX_04";
        public const string AttachmentDirectoryNotFound       = "BOYX_05";

    }
}
