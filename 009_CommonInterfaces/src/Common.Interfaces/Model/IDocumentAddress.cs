namespace Common.Interfaces.Model
{
    public interface IDocumentAddress
    {
    }
}
