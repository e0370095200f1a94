/*
 * Carries only a transfer type, which the parameterless constructor leaves at the enum's default
 * value.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class BaseRequest : IRequest
    {
        public TransferDataType TransferType { get; set; }

        public BaseRequest(TransferDataType transferType)
        {
            TransferType = transferType;
        }

        public BaseRequest()
        {
        }
    }
}
