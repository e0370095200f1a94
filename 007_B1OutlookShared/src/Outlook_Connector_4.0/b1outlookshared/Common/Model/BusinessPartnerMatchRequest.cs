using System.Collections.Generic;
using Common.Interfaces.Model;

namespace Common.Model
{
  /// <summary>
  /// Search request that can span several databases, listed in DatabasesToGetDataFrom, rather than
  /// the single DatabaseToWorkWith the other requests carry.
  /// </summary>
  public class BusinessPartnerMatchRequest : IDatabaseRequest
  {
    #region Public Properties
    public TransferDataType TransferType { get; set; }
    public List<string> DatabasesToGetDataFrom { get; set; }
    public bool FromWindow { get; set; }
    public SearchType SearchType { get; set; }
    public string SearchTerm { get; set; }
    public string EmailGuid { get; set; }
    public List<UdfRequest> BpUdfs { get; set; }
    public List<UdfRequest> BpContactUdfs { get; set; }
    public InformationRequestFilter Filter { get; set; }

    #endregion

    #region Constructors

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="databasesToGetDataFrom">List of databases</param>
    /// <param name="fromWindow">Is the search from the New window?</param>
    /// <param name="searchType">Where following search type</param>
    /// <param name="searchTerm">The search term, AKA the search string.</param>
    /// <param name="emailGuid">The emailguid of the email</param>
    /// <param name="bpUdfs">List of business partner udfs</param>
    /// <param name="bpContactUdfs">List of business partner contact udfs</param>
    /// <param name="filter">The information filter</param>
    public BusinessPartnerMatchRequest(List<string> databasesToGetDataFrom, bool fromWindow, SearchType searchType, string searchTerm, string emailGuid, List<UdfRequest> bpUdfs, List<UdfRequest> bpContactUdfs, InformationRequestFilter filter)
      : this()
    {
      // The lists and the filter are stored by reference without checks, and a null argument stays
      // null.
      DatabasesToGetDataFrom = databasesToGetDataFrom;
      FromWindow = fromWindow;
      SearchType = searchType;
      SearchTerm = searchTerm;
      EmailGuid = emailGuid;
      BpUdfs = bpUdfs;
      BpContactUdfs = bpContactUdfs;
      Filter = filter;
    }

    /// <summary>
    /// Constructor intended to be used by the serialization
    /// </summary>
    public BusinessPartnerMatchRequest()
    {
      // The tag set here is InformationRequest, shared with information requests; no
      // match-specific tag exists in this class.
      TransferType = TransferDataType.InformationRequest;
    }

    #endregion
  }
}
