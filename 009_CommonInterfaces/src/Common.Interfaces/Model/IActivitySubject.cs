namespace Common.Interfaces.Model
{
    public interface IActivitySubject
    {
    }
}
