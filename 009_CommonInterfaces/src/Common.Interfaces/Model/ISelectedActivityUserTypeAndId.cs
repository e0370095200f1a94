/*
 * Pairs a UserType with an int Id and exposes a read-only UniqueId string.
 */
using Common.Model;

namespace Common.Interfaces.Model
{
    public interface ISelectedActivityUserTypeAndId
    {
        UserType UserType { get; set; }
        int Id { get; set; }
        string UniqueId { get; }
    }
}
