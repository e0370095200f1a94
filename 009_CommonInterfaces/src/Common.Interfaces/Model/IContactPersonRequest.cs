namespace Common.Interfaces.Model
{
    public interface IContactPersonRequest
    {
    }
}
