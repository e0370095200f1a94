/*
 * Defines a ValidationException that carries one or more ValidationResult objects. Its message is
 * their error messages joined by newlines. When ids are passed, each constructor writes a verbose
 * trace line with the ids joined by semicolons and the same messages.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using Elderix.Utilities.v45.Diagnostics;

namespace Elderix.Utilities.v45
{
    public class ElderixValidationException:ValidationException
    {
        private readonly IEnumerable<ValidationResult> _errors;

        public ElderixValidationException(ValidationResult error, params object[] ids):base(string.Join("\n",error.AsEnumerable().ToArray().Select(x=>x.ErrorMessage)))
        {
            // A single error is wrapped in a list so that Errors and GetErrorString work the same
            // for both constructors.
            _errors = new List<ValidationResult>{error};

            if (ids != null)
            {
                TraceHelper.Source.TraceVerbose("ElderixValidationException: Id: {0}, Message: {1}", string.Join(";", ids), GetErrorString());
            }
        }

        /// <summary>
        /// A null errors argument is swapped for an empty sequence inside the base call so that the
        /// message can be built. The body then throws ArgumentNullException.
        /// </summary>
        public ElderixValidationException(IEnumerable<ValidationResult> errors, params object[] ids):base(string.Join("\n",(errors ?? Enumerable.Empty<ValidationResult>()).ToArray().Select(x=>x.ErrorMessage)))
        {
            if (errors == null)
            {
                throw new System.ArgumentNullException("errors");
            }

            // The sequence is stored as given, so Errors enumerates the caller's object.
            _errors = errors;

            // A params call with no ids passes an empty array rather than null, so the trace line
            // is still written with an empty id list.
            if (ids != null)
            {
                TraceHelper.Source.TraceVerbose("ElderixValidationException: Id: {0}, Messages: {1}", string.Join(";", ids), GetErrorString());
            }
        }

        public IEnumerable<ValidationResult> Errors { get { return _errors ?? Enumerable.Empty<ValidationResult>(); } }

        private string GetErrorString()
        {
            return string.Join("\n", _errors.ToArray().Select(x => x.ErrorMessage));
        }
    }
}
