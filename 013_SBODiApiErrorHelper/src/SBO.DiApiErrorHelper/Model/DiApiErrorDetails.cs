/*
 * Holds the details of a DI API error: its code, a description, a link to more information and a
 * list of possible solutions. Each solution has a title, a description, a suggested fix, a
 * likelihood and an id. The form that shows the error orders the solutions by likelihood.
 */
using System.Collections.Generic;
using System.Linq;

namespace SBO.DiApiErrorHelper.Model
{
    public class DiApiErrorDetails
    {
        public DiApiErrorDetails(string errorCode, string moreInfoUrl, IEnumerable<PossibleSolutions> solutions)
        {
            ErrorCode = errorCode;
            MoreInfoUrl = moreInfoUrl;
            // ToList copies the sequence once, so a lazy query passed in runs only here. A null
            // sequence throws.
            Solutions = solutions.ToList();
        }

        public string ErrorCode { get; }
        /// <summary>
        /// This is the only settable property, so the description stays null until a caller assigns
        /// it after construction.
        /// </summary>
        public string ErrorDescription { get; set; }
        public string MoreInfoUrl { get; }
        public List<PossibleSolutions> Solutions { get; }
    }

    public class PossibleSolutions
    {
        public PossibleSolutions(string title, string description, string solution, LikelyhoodOfThisBeingTheReason likelyhood, string guid)
        {
            Title = title;
            Description = description;
            Solution = solution;
            Likelyhood = likelyhood;
            Guid = guid;
        }

        public string Title { get; }
        public string Description { get; }
        public string Solution { get; }
        public LikelyhoodOfThisBeingTheReason Likelyhood { get; }
        public string Guid { get; }
    }
}
