namespace Common.Interfaces.Model
{
    public interface IAbsenceRequest
    {
    }
}
