/*
 * Request contract pairing a card code with the database to work with.
 */
namespace Common.Interfaces.Model
{
    public interface IBpContactsInformationRequest
    {
        string CardCode { get; set; }
        string DatabaseToWorkWith { get; set; }
    }
}
