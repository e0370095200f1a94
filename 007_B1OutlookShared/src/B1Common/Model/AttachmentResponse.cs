/*
 * Returns an attachment's details together with a transfer status. The two-argument constructor
 * sets TransferType to FilterAttachment, while the parameterless one leaves it and the other
 * fields at their defaults.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class AttachmentResponse : IDataResponse
    {
        public AttachmentResponse()
        {
        }

        public AttachmentResponse(AttachmentModel attachmentInfo, AttachmentTransferStatus status)
        {
            TransferType = TransferDataType.FilterAttachment;
            AttachmentInfo = attachmentInfo;
            TransferStatus = status;
        }

        public AttachmentModel AttachmentInfo { get; set; }

        public TransferDataType TransferType { get; set; }

        public AttachmentTransferStatus TransferStatus { get; set; }
    }
}
