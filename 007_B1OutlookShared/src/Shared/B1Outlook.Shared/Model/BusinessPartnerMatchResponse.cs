/*
 * Wraps a list of business partner matches as a data response. Every constructor path sets
 * TransferType to DataSourceToAddIn, because the filled constructor chains to the parameterless
 * one before assigning Matches and FromWindow.
 */
using Common.Interfaces.Model;
using System.Collections.Generic;

namespace Common.Model
{
    public class BusinessPartnerMatchResponse : IDataResponse
    {
        public List<BusinessPartnerMatch> Matches { get; set; }

        public TransferDataType TransferType { get; set; }

        public BusinessPartnerMatchResponse(List<BusinessPartnerMatch> matches, bool fromWindow)
            : this()
        {
            Matches = matches;
            FromWindow = fromWindow;
        }

        public BusinessPartnerMatchResponse()
        {
            TransferType = TransferDataType.DataSourceToAddIn;
        }

        public bool FromWindow { get; set; }
    }
}
