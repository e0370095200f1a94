namespace Common.Interfaces.Model
{
    public interface IBpContactsInformationRequest
    {
    }
}
