/*
 * Pairs an attachment's details with the single database to work with. The only constructor fixes
 * TransferType to FilterAttachment, and there is no parameterless constructor.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class AttachmentRequest : ISingleDatabaseRequest
    {
        public AttachmentRequest(AttachmentModel attachmentInfo, string database)
        {
            TransferType = TransferDataType.FilterAttachment;
            AttachmentInfo = attachmentInfo;
            DatabaseToWorkWith = database;
        }

        public AttachmentModel AttachmentInfo { get; set; }

        public string DatabaseToWorkWith { get; set; }

        public TransferDataType TransferType { get; set; }
    }
}
