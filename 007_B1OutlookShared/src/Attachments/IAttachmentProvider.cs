using System.Threading.Tasks;

namespace Attachments
{
    /// <summary>
    /// Where the attachments of a subscription are shared online.
    /// </summary>
    public interface IAttachmentProvider
    {
        bool CheckIfFileExistsOnline(string fileName);
        Task<bool> UploadFileAsync(string fileName, byte[] fileBytes);
        Task<byte[]> DownloadFileAsync(string fileName);
    }
}
