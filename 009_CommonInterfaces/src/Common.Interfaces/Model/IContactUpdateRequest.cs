namespace Common.Interfaces.Model
{
    public interface IContactUpdateRequest
    {
    }
}
