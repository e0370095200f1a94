/*
 * Carries the result list of a choose-from-list lookup back from one database. Each list-typed
 * constructor stores its list and sets ChooseFromListType to the matching kind. It then chains
 * through the database constructor to the parameterless one that stamps TransferType, so one
 * response fills one list and leaves the other seven null. Consumers pick the list to read from
 * ChooseFromListType.
 */
using System.Collections.Generic;
using Common.Interfaces.Model;

namespace Common.Model
{
    public class ChooseFromListResponse : IDataResponse
    {
        public List<ChooseFromListProductionOrder> ProductionOrders { get; set; }
        public List<ChooseFromListItem> Items { get; set; }
        public List<ChooseFromListPayment> Payments { get; set; }
        public List<ChooseFromListBusinessPartner> BusinessPartners { get; set; }
        public List<ChooseFromListActivity> Activities { get; set; }
        public List<ChooseFromListProject> Projects { get; set; }
        public List<ChooseFromListOpportunity> Opportunities { get; set; }
        public string Database { get; set; }

        public List<ChooseFromListDocument> Documents { get; set; }

        public TransferDataType TransferType { get; set; }
        public ChooseFromListType ChooseFromListType { get; set; }

        /// <summary>
        /// The overload is picked by the list's element type. A bare null literal is ambiguous
        /// across the eight overloads and does not compile.
        /// </summary>
        public ChooseFromListResponse(string database, List<ChooseFromListBusinessPartner> businessPartners) : this(database)
        {
            ChooseFromListType = ChooseFromListType.BusinessPartner;
            BusinessPartners = businessPartners;
        }

        public ChooseFromListResponse(string database, List<ChooseFromListDocument> documents) : this(database)
        {
            ChooseFromListType = ChooseFromListType.Document;
            Documents = documents;
        }

        public ChooseFromListResponse(string database, List<ChooseFromListPayment> payments) : this(database)
        {
            // These two assignments come in the reverse order of the first two constructors. This
            // has no effect, since both are plain property sets with no side effects.
            Payments = payments;
            ChooseFromListType = ChooseFromListType.Payment;
        }

        public ChooseFromListResponse(string database, List<ChooseFromListItem> items) : this(database)
        {
            Items = items;
            ChooseFromListType = ChooseFromListType.Item;
        }

        public ChooseFromListResponse(string database, List<ChooseFromListProductionOrder> productionOrders) : this(database)
        {
            ProductionOrders = productionOrders;
            ChooseFromListType = ChooseFromListType.ProductionOrder;
        }

        public ChooseFromListResponse(string database, List<ChooseFromListActivity> activities) : this(database)
        {
            Activities = activities;
            ChooseFromListType = ChooseFromListType.Activity;
        }

        public ChooseFromListResponse(string database, List<ChooseFromListProject> projects) : this(database)
        {
            Projects = projects;
            ChooseFromListType = ChooseFromListType.Project;
        }

        public ChooseFromListResponse(string database, List<ChooseFromListOpportunity> opportunities) : this(database)
        {
            Opportunities = opportunities;
            ChooseFromListType = ChooseFromListType.Opportunity;
        }

        /// <summary>
        /// Sets Database only. ChooseFromListType stays at its default value and all eight lists
        /// stay null.
        /// </summary>
        public ChooseFromListResponse(string database) : this()
        {
            Database = database;
        }

        /// <summary>
        /// This runs first in every constructor chain, so TransferType is set before any
        /// caller-supplied value.
        /// </summary>
        public ChooseFromListResponse()
        {
            TransferType = TransferDataType.GetChooseFromListData;
        }
    }
}
