namespace Common.Interfaces.Model
{
    public interface IAttachmentModel
    {
    }
}
