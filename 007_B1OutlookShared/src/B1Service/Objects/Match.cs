namespace B1Outlook.Shared.Model.Response.Objects
{
    /// <summary>
    /// Represents a match which is either a business partner or a contact person.
    /// </summary>
    public class Match
    {
        /// <summary>
        /// Gets or sets the source database.
        /// </summary>
        public string Database { get; set; }

        /// <summary>
        /// Gets or sets the type of match.
        /// </summary>
        public MatchType MatchType { get; set; }

        #region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="Match"/> class.
        /// </summary>
        public Match()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Match"/> class.
        /// </summary>
        /// <param name="database">The source database.</param>
        /// <param name="matchType">Type of the match.</param>
        public Match(string database, MatchType matchType)
        {
            // BusinessPartnerMatch calls this constructor through its base call. Both values are
            // stored unchanged, and the parameterless constructor leaves Database null.
            Database = database;
            MatchType = matchType;
        }

        #endregion
    }
}
