namespace Common.Interfaces.Model
{
    public interface IDocumentRequest
    {
    }
}
