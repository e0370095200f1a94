/*
 * Lets a metadata exception carry a settable error code string.
 */
namespace ServerComponent.Worker.DiApi.Interface
{
    public interface IMetaDataExepction
    {
        string ErrorCode { get; set; }
    }
}
