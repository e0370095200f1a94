namespace Common.Interfaces.Model
{
    public interface IBpLinkRequest
    {
    }
}
