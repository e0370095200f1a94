/*
 * Returns settings as an attachment provider object and an integer Bitness. The two-argument
 * constructor chains to the parameterless one, which sets the SettingsResponse tag.
 */
using Attachments;
using Common.Interfaces.Model;

namespace Common.Model
{
    public class SettingsResponse : IDataResponse
    {
        #region IDataResponse Members

        public IAttachmentProvider AttachmentProvider { get; set; }

        public int Bitness { get; set; }

        public TransferDataType TransferType { get; set; }

        public SettingsResponse(IAttachmentProvider attachmentProvider, int bitness) : this()
        {
            AttachmentProvider = attachmentProvider;
            Bitness = bitness;
        }

        public SettingsResponse()
        {
            TransferType = TransferDataType.SettingsResponse;
        }

        #endregion
    }
}
