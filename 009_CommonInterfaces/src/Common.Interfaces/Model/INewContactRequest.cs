namespace Common.Interfaces.Model
{
    public interface INewContactRequest
    {
    }
}
