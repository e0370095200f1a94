namespace Common.Interfaces.Model
{
    public interface IContactPersonTransportObject : ITransportObject
    {
    }
}
