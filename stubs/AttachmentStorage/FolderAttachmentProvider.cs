// Stand-in for the online storage where a subscription's attachments are shared (an Attachments.IAttachmentProvider;
// the tree holds the interface but no provider): a folder of this machine stands for the online share. A subscription
// names it in its JSON, which SubscriptionController reads with the type names:
//   "AttachmentProvider": { "$type": "AttachmentStorage.FolderAttachmentProvider, AttachmentStorage", "Folder": "/var/tmp/crmfo-attachments" }
using System.IO;
using System.Threading.Tasks;
using Attachments;

namespace AttachmentStorage
{
    public class FolderAttachmentProvider : IAttachmentProvider
    {
        public string Folder { get; set; }

        public bool CheckIfFileExistsOnline(string fileName)
        {
            return File.Exists(Path.Combine(Folder, fileName));
        }

        public Task<bool> UploadFileAsync(string fileName, byte[] fileBytes)
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllBytes(Path.Combine(Folder, fileName), fileBytes);
            return Task.FromResult(true);
        }

        public Task<byte[]> DownloadFileAsync(string fileName)
        {
            return Task.FromResult(File.ReadAllBytes(Path.Combine(Folder, fileName)));
        }
    }
}
