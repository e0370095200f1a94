/*
 * Response to a user-defined-field update, adding the contact person code to IResponse.
 */
using Common.Model;

namespace Common.Interfaces.Model
{
    public interface IUdfUpdateResponse : IResponse
    {
        int ContactPersonCode { get; set; }
    }
}
