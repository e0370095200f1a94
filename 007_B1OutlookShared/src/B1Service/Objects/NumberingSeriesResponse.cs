using System.Collections.Generic;

namespace Common.Model
{
    /// <summary>
    /// Represents the response containing a list of numberings series from the server.
    /// </summary>
    public class NumberingSeriesResponse
    {
        /// <summary>
        /// Gets or sets the numbering seris list.
        /// </summary>
        public List<NumberingSeriesCacheObject> NumberingSeries { get; set; }

        #region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="NumberingSeriesResponse"/> class.
        /// </summary>
        /// <param name="numberingSeries">The list of numbering series.</param>
        public NumberingSeriesResponse(List<NumberingSeriesCacheObject> numberingSeries)
        {
            // Keeps the caller's list by reference. Null and an empty list are both accepted, and
            // the parameterless constructor leaves the list null.
            NumberingSeries = numberingSeries;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NumberingSeriesResponse"/> class.
        /// </summary>
        public NumberingSeriesResponse()
        {
        }

        #endregion
    }
}
