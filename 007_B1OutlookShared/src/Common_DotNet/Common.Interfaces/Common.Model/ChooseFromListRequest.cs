/*
 * Builds the request for a choose-from-list lookup against one database. The constructor overload
 * is picked by the parameter object's static type. It sets ChooseFromListType and fills only the
 * matching parameter property, leaving the other seven null, so the receiver reads
 * ChooseFromListType to find which property holds data. Each typed constructor chains to the
 * two-argument one for database and search term, and that one chains to the parameterless one,
 * which stamps TransferType.
 */
using Common.Interfaces.Model;

namespace Common.Model
{
    public class ChooseFromListRequest : ISingleDatabaseRequest
    {
        public TransferDataType TransferType { get; set; }

        public string DatabaseToWorkWith { get; set; }

        /// <summary>
        /// The property and the enum share a name. In the constructors, ChooseFromListType.X
        /// resolves to the enum member, so each assignment sets this property to that member.
        /// </summary>
        public ChooseFromListType ChooseFromListType { get; set; }
        public string SearchTerm { get; set; }
        public ChooseFromListDocumentParameter DocumentParameters { get; set; }
        public ChooseFromListBusinessPartnerParameter BusinessPartnerParameters { get; set; }
        public ChooseFromListPaymentParameter PaymentParameters { get; set; }
        public ChooseFromListItemParameter ItemParameters { get; set; }
        public ChooseFromListProductionOrderParameter ProductionOrderParameters { get; set; }
        public ChooseFromListActivityParameter ActivityParameters { get; set; }
        public ChooseFromListProjectParameter ProjectParameters { get; set; }
        public ChooseFromListOpportunityParameter OpportunityParameters { get; set; }

        /// <summary>
        /// The compiler picks this overload by parameter type. A bare null literal matches all
        /// eight typed overloads and fails to compile as ambiguous, so a Document request with no
        /// parameters needs a typed null variable.
        /// </summary>
        public ChooseFromListRequest(string database, string searchTerm, ChooseFromListDocumentParameter parameters) : this(database, searchTerm)
        {
            ChooseFromListType = ChooseFromListType.Document;
            DocumentParameters = parameters;
        }

        public ChooseFromListRequest(string database, string searchTerm, ChooseFromListBusinessPartnerParameter parameters) : this(database, searchTerm)
        {
            ChooseFromListType = ChooseFromListType.BusinessPartner;
            BusinessPartnerParameters = parameters;
        }

        public ChooseFromListRequest(string database, string searchTerm, ChooseFromListPaymentParameter parameters) : this(database, searchTerm)
        {
            ChooseFromListType = ChooseFromListType.Payment;
            PaymentParameters = parameters;
        }

        public ChooseFromListRequest(string database, string searchTerm, ChooseFromListItemParameter parameters) : this(database, searchTerm)
        {
            ChooseFromListType = ChooseFromListType.Item;
            ItemParameters = parameters;
        }

        public ChooseFromListRequest(string database, string searchTerm, ChooseFromListProductionOrderParameter parameters) : this(database, searchTerm)
        {
            ChooseFromListType = ChooseFromListType.ProductionOrder;
            ProductionOrderParameters = parameters;
        }

        public ChooseFromListRequest(string database, string searchTerm, ChooseFromListActivityParameter parameters) : this(database, searchTerm)
        {
            ChooseFromListType = ChooseFromListType.Activity;
            ActivityParameters = parameters;
        }

        public ChooseFromListRequest(string database, string searchTerm, ChooseFromListProjectParameter parameters) : this(database, searchTerm)
        {
            ChooseFromListType = ChooseFromListType.Project;
            ProjectParameters = parameters;
        }

        public ChooseFromListRequest(string database, string searchTerm, ChooseFromListOpportunityParameter parameters) : this(database, searchTerm)
        {
            ChooseFromListType = ChooseFromListType.Opportunity;
            OpportunityParameters = parameters;
        }

        /// <summary>
        /// Sets only the database and search term. ChooseFromListType keeps its default value and
        /// every parameter property stays null unless set afterwards.
        /// </summary>
        public ChooseFromListRequest(string databaseToWorkWith, string searchTerm) : this()
        {
            DatabaseToWorkWith = databaseToWorkWith;
            SearchTerm = searchTerm;
        }

        /// <summary>
        /// Json.NET uses a public parameterless constructor when one exists. So deserialized
        /// requests get TransferType here before the JSON values are applied.
        /// </summary>
        public ChooseFromListRequest()
        {
            TransferType = TransferDataType.GetChooseFromListData;
        }
    }
}
