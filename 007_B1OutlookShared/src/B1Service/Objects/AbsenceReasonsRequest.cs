using System.Collections.Generic;

namespace B1Outlook.Shared.Model.Request.Objects
{
    /// <summary>
    /// Represents a request for absence reasons.
    /// </summary>
    public class AbsenceReasonsRequest
    {
        /// <summary>
        /// Gets the list of databases.
        /// </summary>
        public List<string> DataBases { get; set; }

        #region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="AbsenceReasonsRequest"/> class.
        /// </summary>
        /// <param name="dataBases">The databases.</param>
        public AbsenceReasonsRequest(List<string> dataBases)
        {
            // Keeps the caller's list reference without copying it, so later changes to that list
            // show up in this request. Null is accepted. The parameterless constructor leaves
            // DataBases null.
            DataBases = dataBases;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AbsenceReasonsRequest"/> class.
        /// </summary>
        public AbsenceReasonsRequest()
        {
        }

        #endregion
    }

    /// <summary>
    /// Represents a B1Competitors request.
    /// </summary>
    public class B1CompetitorsRequest
    {
        /// <summary>
        /// Gets the list of databases.
        /// </summary>
        public List<string> DataBases { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="B1CompetitorsRequest"/> class.
        /// </summary>
        /// <param name="dataBases">The databases.</param>
        public B1CompetitorsRequest(List<string> dataBases)
        {
            // Same rule as the other database-list requests: the reference is stored as given,
            // with no copy and no null check.
            DataBases = dataBases;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="B1CompetitorsRequest"/> class.
        /// </summary>
        public B1CompetitorsRequest()
        {
        }
    }

    /// <summary>
    /// Represents a B1InformationSources request.
    /// </summary>
    public class B1InformationSourcesRequest
    {
        /// <summary>
        /// Gets the list of databases.
        /// </summary>
        public List<string> DataBases { get; set; }

        #region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="B1InformationSourcesRequest"/> class.
        /// </summary>
        /// <param name="dataBases">The databases.</param>
        public B1InformationSourcesRequest(List<string> dataBases)
        {
            // The list is stored by reference and may be null. An empty list is kept as empty, not
            // replaced.
            DataBases = dataBases;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="B1InformationSourcesRequest"/> class.
        /// </summary>
        public B1InformationSourcesRequest()
        {
        }

        #endregion
    }

    /// <summary>
    /// Represents a groups request.
    /// </summary>
    public class BpGroupsRequest
    {
        /// <summary>
        /// Gets the list of databases.
        /// </summary>
        public List<string> DataBases { get; set; }

        #region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="BpGroupsRequest"/> class.
        /// </summary>
        /// <param name="dataBases">The databases.</param>
        public BpGroupsRequest(List<string> dataBases)
        {
            // The reference is stored unchanged. The parameterless constructor leaves DataBases
            // null until it is set.
            DataBases = dataBases;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BpGroupsRequest"/> class.
        /// </summary>
        public BpGroupsRequest()
        {
        }

        #endregion
    }
}
