/*
 * Lazily creates, then returns, one shared TraceSource named Elderix.Utilities.v45.
 */
namespace Elderix.Utilities.v45.Diagnostics
{
    using System.Diagnostics;

    internal static class TraceHelper
    {
        private static TraceSource _source;

        public static TraceSource Source => _source ?? (_source = new TraceSource("Elderix.Utilities.v45"));
    }
}
