/*
 * Describes a search: its type, a search term, an email guid, user-defined fields to read for
 * partners and contacts, a filter of result kinds and details that narrow the result.
 */
using System.Collections.Generic;
using B1Outlook.Shared.Model.Shared;

namespace B1Outlook.Shared.Model.Request.Objects {
    public class InformationRequest {
        public SearchType SearchType { get; set; }
        public string SearchTerm { get; set; }
        public string EmailGuid { get; set; }
        public List<UdfRequest> BpUdfs { get; set; }
        public List<UdfRequest> BpContactUdfs { get; set; }
        public InformationRequestFilter Filter { get; set; }
        public InformationRequestDetails Details { get; set; }

        // Constructors

        public InformationRequest() {}

        /// <summary>
        /// Copies the seven arguments in declared order; the two UDF lists share the same element
        /// type, so swapping them compiles without error.
        /// </summary>
        public InformationRequest(SearchType searchType, string searchTerm, string emailGuid,
            List<UdfRequest> bpUdfs, List<UdfRequest> bpContactUdfs, InformationRequestFilter filter, InformationRequestDetails details) {
            SearchType = searchType;
            SearchTerm = searchTerm;
            EmailGuid = emailGuid;
            BpUdfs = bpUdfs;
            BpContactUdfs = bpContactUdfs;
            Filter = filter;
            Details = details;
        }
    }
}
