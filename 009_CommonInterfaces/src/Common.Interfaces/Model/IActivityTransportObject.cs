namespace Common.Interfaces.Model
{
    public interface IActivityTransportObject
    {
        string Database { get; set; }
    }
}
