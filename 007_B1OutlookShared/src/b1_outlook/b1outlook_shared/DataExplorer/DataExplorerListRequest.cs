using System;
using Common.Interfaces;
using Common.Interfaces.Model;

namespace Common.Model.DataExplorer
{
    /// <summary>
    /// The full constructor chains to this(), so TransferType is set whichever constructor builds
    /// the request.
    /// </summary>
    public class DataExplorerListRequest : ISingleDatabaseRequest
    {
        /// <summary>
        /// Set in the parameterless constructor. A serializer using that constructor still gets the
        /// right transfer type before it fills in the other properties.
        /// </summary>
        public TransferDataType TransferType { get; set; }

        // ReSharper disable once UnusedMember.Global
        public DataExplorerListType Type { get; set; }

        // ReSharper disable once UnusedMember.Global
        public string DatabaseToWorkWith { get; set; }

        // ReSharper disable once UnusedMember.Global
        public DateTime FromDate { get; set; }

        // ReSharper disable once UnusedMember.Global
        public DateTime ToDate { get; set; }

        // ReSharper disable once UnusedMember.Global
        public string LoggedInUserCode { get; set; }

        // ReSharper disable once UnusedMember.Global
        public StatusEnum StatusEnum { get; set; }

        // ReSharper disable once UnusedMember.Global
        public string SearchTerm { get; set; }

        // ReSharper disable once TooManyDependencies
        public DataExplorerListRequest(DataExplorerListType type, string databaseToWorkWith, DateTime fromDate, DateTime toDate, string loggedInUserCode, StatusEnum statusEnum, string searchTerm) : this()
        {
            // Values are stored as given. Nothing here checks that FromDate is before ToDate or
            // that the strings are non-empty.
            Type = type;
            DatabaseToWorkWith = databaseToWorkWith;
            FromDate = fromDate;
            ToDate = toDate;
            LoggedInUserCode = loggedInUserCode;
            StatusEnum = statusEnum;
            SearchTerm = searchTerm;
        }

        // ReSharper disable once TooManyChainedReferences
        public DataExplorerListRequest()
        {
            TransferType = TransferDataType.DataExplorerListRequest;
        }
    }
}
