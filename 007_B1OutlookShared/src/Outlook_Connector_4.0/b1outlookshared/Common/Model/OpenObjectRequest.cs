/*
 * Asks for the data of one business partner in one database. The request carries the partner's
 * CardCode and type, an email identifier, and a filter choosing which linked object kinds to
 * include. The empty constructor sets the transfer type, and the full constructor chains to it
 * before filling the rest.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
  public class OpenObjectRequest : ISingleDatabaseRequest
  {
    #region Public Properties

    public TransferDataType TransferType { get; set; }

    public string DatabaseToWorkWith { get; set; }

    public string CardCode { get; set; }

    public BusinessPartnerType Type { get; set; }

    public string EmailGuid { get; set; }

    /// <summary>
    /// Filter is stored as given; it stays null after the empty constructor unless the serializer
    /// supplies it.
    /// </summary>
    public OpenObjectRequestFilter Filter { get; set; }

    #endregion

    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="databaseToGetDataFrom"></param>
    /// <param name="cardCode"></param>
    /// <param name="type"></param>
    /// <param name="emailGuid"></param>
    /// <param name="filter"></param>
    public OpenObjectRequest(string databaseToGetDataFrom, string cardCode, BusinessPartnerType type, string emailGuid, OpenObjectRequestFilter filter)
      : this()
    {
      // The parameter is named databaseToGetDataFrom but is stored in DatabaseToWorkWith, the
      // property that the single-database request shape exposes.
      DatabaseToWorkWith = databaseToGetDataFrom;
      CardCode = cardCode;
      Type = type;
      EmailGuid = emailGuid;
      Filter = filter;
    }

    /// <summary>
    /// Constructor intended to be used or the serialization 
    /// </summary>
    public OpenObjectRequest()
    {
      TransferType = TransferDataType.OpenObjectRequest;
    }

    #endregion
  }
}
