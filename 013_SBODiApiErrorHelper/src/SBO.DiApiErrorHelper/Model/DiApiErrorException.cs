using System;

namespace SBO.DiApiErrorHelper.Model
{
    /// <summary>
    /// A DI API call failed: the error code and text from SAP with the likely reasons (DiApiErrorController).
    /// </summary>
    public class DiApiErrorException : Exception
    {
        /// <summary>
        /// Message reads "code | description"; a null details throws NullReferenceException here,
        /// before Details is set.
        /// </summary>
        public DiApiErrorException(DiApiErrorDetails details)
            : base(details.ErrorCode + " | " + details.ErrorDescription)
        {
            Details = details;
        }

        public DiApiErrorDetails Details { get; }
    }
}
