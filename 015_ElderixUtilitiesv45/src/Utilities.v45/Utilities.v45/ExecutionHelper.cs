/*
 * Runs delegates with different error handling. One pair of overloads reports success as a bool
 * and optionally passes the exception to a callback. One overload keeps a database connection open
 * only while an action runs. The last two log exceptions through TraceHelper and swallow all of
 * them or only the listed types.
 */
using System;
using System.Data.Common;
using System.Linq;
using Elderix.Utilities.v45.Diagnostics;

namespace Elderix.Utilities.v45
{
    public static class ExecutionHelper
    {
        public static bool Exec(Action action)
        {
            return Exec(action, null);
        }

        /// <summary>
        /// A null action counts as success. Any exception from the action is caught and returns
        /// false, whether or not a callback is given.
        /// </summary>
        public static bool Exec(Action action, Action<Exception> exceptionAction)
        {
            try
            {
                if (action == null)
                {
                    return true;
                }

                action();

                return true;
            }
            catch (Exception ex)
            {
                if (exceptionAction == null)
                {
                    return false;
                }

                // If the callback itself throws, that exception leaves this method.
                exceptionAction(ex);

                return false;
            }
        }

        public static void Exec(DbConnection connection, Action action)
        {
            // Open is outside the try, so if opening fails, Close is not called and the action is
            // not run.
            connection.Open();
            try
            {
                action();
            }
            finally
            {
                connection.Close();
            }
        }

        /// <summary>
        /// Executes an action and ignores any thrown exceptions.
        /// </summary>
        /// <param name="action">The action to execute.</param>
        public static void ExecuteActionAndIgnoreAnyExceptions(Action action)
        {
            try
            {
                // Every exception is logged as an error and swallowed, so the caller cannot tell
                // whether the action completed.
                action();
            }
            catch (Exception e)
            {
                TraceHelper.Source.TraceError(e);
            }
        }

        /// <summary>
        /// Executes an action and ignores thrown exceptions in the specified exception types.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="ignoreExceptions">The types of exceptions to ignore.</param>
        public static void ExecuteActionAndIgnoreExceptions(Action action, Type[] ignoreExceptions)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                // Matching uses the exact runtime type, so a subclass of a listed type is
                // rethrown. The bare throw keeps the original stack trace.
                if (!ignoreExceptions.Contains(e.GetType()))
                {
                    throw;
                }

                TraceHelper.Source.TraceError(e);
            }
        }

        public class ExceptionActionArgs
        {
            public Exception Exception
            {
                get; internal set;
            }

            public bool Handled
            {
                get; set;
            }
        }
    }
}
