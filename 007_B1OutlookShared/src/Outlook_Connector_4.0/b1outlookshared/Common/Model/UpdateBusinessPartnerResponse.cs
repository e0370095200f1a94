/*
 * Reports the result of a business partner update: its code, a display code and the database.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
  public class UpdateBusinessPartnerResponse : IResponse
  {
    public string Code { get; set; }

    public string DisplayCode { get; set; }

    public string Database { get; set; }

    public ObjectType ObjectType { get; set; }

    public UpdateBusinessPartnerResponse(string code, string database) : this()
    {
      Code = code;
      // DisplayCode is a copy of the code, the same way the other create and update responses fill
      // it.
      DisplayCode = code;
      Database = database;
    }

    public UpdateBusinessPartnerResponse()
    {
      // ObjectType is fixed to BusinessPartners even when the object is built empty for
      // deserialization.
      ObjectType = ObjectType.BusinessPartners;
    }
  }
}
