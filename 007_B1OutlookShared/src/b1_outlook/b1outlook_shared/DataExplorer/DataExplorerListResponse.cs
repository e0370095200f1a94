/*
 * Carries Data Explorer results for one database. Each public data constructor fills one of the
 * three lists and leaves the other two null. Each one chains to the private constructor, which
 * sets Database, Type and MaxRowsBack. That constructor in turn chains to the parameterless one,
 * which sets TransferType.
 */
using System.Collections.Generic;
using Common.Interfaces;
using Common.Interfaces.Model;
using Common.Mappers;

namespace Common.Model.DataExplorer
{
    public class DataExplorerListResponse : IDataResponse
    {
        public DataExplorerListType Type { get; set; }
        public TransferDataType TransferType { get; set; }
        public string Database { get; set; }
        public List<DataExplorerActivity> ActivityData { get; set; }
        
        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public List<DataExplorerOpportunity> OpportunityData { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public List<DataExplorerSalesPurchaseDocument> SalesPurchaseDocuments { get; set; }
        
        public int MaxRowsBack { get; set; }

        /// <summary>
        /// Unlike the activity and opportunity overloads, this one takes Type from the caller
        /// rather than fixing it.
        /// </summary>
        public DataExplorerListResponse(string database, List<DataExplorerSalesPurchaseDocument> data, int maxRowsBack, DataExplorerListType type) : this(database, type, maxRowsBack)
        {
            SalesPurchaseDocuments = data;
        }

        // ReSharper disable once TooManyChainedReferences
        public DataExplorerListResponse(string database, List<DataExplorerActivity> data, int maxRowsBack) : this(database, DataExplorerListType.Activities, maxRowsBack)
        {
            ActivityData = data;
        }

        public DataExplorerListResponse(string database, List<DataExplorerOpportunity> data, int maxRowsBack) : this(database, DataExplorerListType.Opportunities, maxRowsBack)
        {
            OpportunityData = data;
        }

        /// <summary>
        /// Because this constructor is private, outside callers reach it only through the
        /// list-specific constructors.
        /// </summary>
        private DataExplorerListResponse(string database, DataExplorerListType type, int maxRowsBack) : this()
        {
            Database = database;
            Type = type;
            MaxRowsBack = maxRowsBack;
        }

        // ReSharper disable once TooManyChainedReferences
        public DataExplorerListResponse()
        {
            // Every constructor path ends here, so each instance starts with this TransferType
            // value.
            TransferType = TransferDataType.DataExplorerListRequest;
        }
    }
}
