/*
 * Attachment transfer outcomes, with the values 0, 404 and 500.
 */
namespace Common.Model
{
    public enum AttachmentTransferStatus
    {
        Success = 0,
        FileNotFound = 404,
        ProviderError = 500,
    }
}
