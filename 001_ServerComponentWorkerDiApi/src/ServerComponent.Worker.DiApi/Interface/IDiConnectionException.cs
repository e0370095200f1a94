/*
 * Lets a DI connection exception carry a settable error code string.
 */
namespace ServerComponent.Worker.DiApi.Interface
{
    public interface IDiConnectionException
    {
        string ErrorCode { get; set; }
    }
}
