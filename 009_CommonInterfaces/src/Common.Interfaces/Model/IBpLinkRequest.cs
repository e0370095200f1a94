/*
 * Request contract of four read-write strings: card code, database, email and name.
 */
namespace Common.Interfaces.Model
{
    public interface IBpLinkRequest
    {
        string CardCode { get; set; }
        string Database { get; set; }
        string Email { get; set; }
        string Name { get; set; }
    }
}
