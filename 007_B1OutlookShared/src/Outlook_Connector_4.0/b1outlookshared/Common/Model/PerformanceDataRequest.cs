/*
 * Asks for performance data about one business partner in one database, along with a list of
 * permissions. The empty constructor sets the PerformanceDataRequest transfer type, and the full
 * constructor chains to it first.
 */
using Elderix.Utilities.Serialization;
using Common.Interfaces.Model;
using System.Collections.Generic;

namespace Common.Model
{
  public class PerformanceDataRequest : IPerformanceDataRequest
  {
    #region Public Properties

    public BusinessPartnerType BusinessPartnerType { get; set; }

    public string CardCode { get; set; }

    public string DatabaseToWorkWith { get; set; }

    public TransferDataType TransferType { get; set; }

    /// <summary>
    /// The list is stored by reference, not copied, and may be null if none is passed.
    /// </summary>
    public List<Permissions> Permissions { get; set; }

    #endregion

    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    public PerformanceDataRequest(BusinessPartnerType businessPartnerType, string cardCode, string database, List<Permissions> permissions)
      : this()
    {
      BusinessPartnerType = businessPartnerType;
      CardCode = cardCode;
      // The constructor argument named database fills DatabaseToWorkWith.
      DatabaseToWorkWith = database;
      Permissions = permissions;
    }

    /// <summary>
    /// Constructor intended to be used when serializing
    /// </summary>
    public PerformanceDataRequest()
    {
      TransferType = TransferDataType.PerformanceDataRequest;
    }

    #endregion Constructors
  }
}
