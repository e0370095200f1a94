using System.Collections.Generic;

namespace B1Outlook.Shared.Model.Request.Objects
{
    /// <summary>
    /// Represents a request for currencies.
    /// </summary>
    public class CurrenciesRequest
    {
        /// <summary>
        /// Gets the list of database.
        /// </summary>
        public List<string> DataBases { get; set; }

        #region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CurrenciesRequest"/> class.
        /// </summary>
        /// <param name="dataBases">The databases.</param>
        public CurrenciesRequest(List<string> dataBases)
        {
            // The list reference is kept without copying, and null is accepted. The parameterless
            // constructor leaves DataBases null.
            DataBases = dataBases;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CurrenciesRequest"/> class.
        /// </summary>
        public CurrenciesRequest()
        {
        }

        #endregion
    }
}
