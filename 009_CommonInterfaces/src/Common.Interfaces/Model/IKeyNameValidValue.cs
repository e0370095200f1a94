namespace Common.Interfaces.Model
{
    public interface IKeyNameValidValue
    {
    }
}
