using Elderix.Utilities.Serialization;
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model
{
  public class NewSalesOpportunityResponse : IResponse
  {
    #region Public Properties

    public string Database { get; set; }

    public ObjectType ObjectType { get; set; }

    public string Code { get; set; }

    /// <summary>
    /// Here because the window that creates activities must have a way of saving 
    /// a display value. The builder expects this value.
    /// </summary>
    public string DisplayCode { get; set; }

    /// <summary>
    /// The property is typed by interface, so this converter is what lets it deserialize as
    /// SalesOpportunityTransportObject.
    /// </summary>
    [JsonConverter(typeof(ConcreteTypeConverter<SalesOpportunityTransportObject>))]
    public ISalesOpportunityTransportObject SalesOpportunityTransportObject { get; set; }

    #endregion

    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="database"></param>
    /// <param name="code"></param>
    /// <param name="salesOpportunityTransportObject"></param>
    public NewSalesOpportunityResponse(string database, string code, ISalesOpportunityTransportObject salesOpportunityTransportObject)
      : this()
    {
      Database = database;

      Code = code;

      // DisplayCode mirrors the code at construction, so the builder mentioned above has a value
      // even when no other display text exists.
      DisplayCode = code;

      SalesOpportunityTransportObject = salesOpportunityTransportObject;
    }

    /// <summary>
    /// Constructor intended to be used when serializing or when creating a NewSalesOpportunityResponse from json.
    /// </summary>
    public NewSalesOpportunityResponse()
    {
      // ObjectType is SalesOpportunity whichever constructor runs.
      ObjectType = ObjectType.SalesOpportunity;
    }

    #endregion Constructors
  }
}
