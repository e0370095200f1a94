/*
 * Extends ISingleDatabaseRequest with one ISapDocument held in TransferObject.
 */
using Common.Model;

namespace Common.Interfaces.Model
{
    public interface IDocumentRequest : ISingleDatabaseRequest
    {
        ISapDocument TransferObject { get; set; }
    }
}
