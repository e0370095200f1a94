/*
 * Collects small extension helpers: lenient string-to-int parsing, an eager ForEach, display texts
 * built from exception chains, enum descriptions, a current-time accessor, and wrapping one item
 * as a sequence. The exception helpers walk InnerException links. The message helper lists
 * messages outermost first, and the stack trace helper lists traces innermost first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Elderix.Utilities
{
    public static class StringExtensions
    {
        public static int ToInt(this string value, int defaultValue = 0)
        {
            // Parsing uses the current culture. A null, empty or non-integer string such as "12a"
            // or "3.5" returns defaultValue.
            return int.TryParse(value, out var result) ? result : defaultValue;
        }
    }

    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            // Runs the action on every item at once and in order, and an exception from the action
            // stops the loop.
            foreach (var item in items)
            {
                action(item);
            }
        }
    }

    public static class ExceptionExtensions
    {
        /// <summary>The messages of the exception and its inner exceptions, one a line.</summary>
        public static string GetExceptionMessageForDisplay(this Exception exception)
        {
            var messages = new List<string>();
            for (var current = exception; current != null; current = current.InnerException)
            {
                // An AggregateException with several inner exceptions is split: each inner
                // exception is rendered recursively and the walk stops there, because
                // InnerException would reach only the first. The aggregate's own message is not
                // added. With one inner exception, the aggregate is treated like any other
                // exception.
                if (current is AggregateException aggregate && aggregate.InnerExceptions.Count > 1)
                {
                    foreach (var inner in aggregate.InnerExceptions)
                    {
                        messages.Add(inner.GetExceptionMessageForDisplay());
                    }
                    break;
                }
                messages.Add(current.Message);
            }
            return string.Join(Environment.NewLine, messages);
        }

        /// <summary>The stack traces of the exception and its inner exceptions, innermost first.</summary>
        public static string GetExceptionStackTraceForDisplay(this Exception exception)
        {
            var traces = new List<string>();
            for (var current = exception; current != null; current = current.InnerException)
            {
                // Inserting at the front reverses the walk, so the innermost trace comes first. An
                // exception that was never thrown has a null StackTrace and adds an empty entry.
                traces.Insert(0, current.StackTrace);
            }
            return string.Join(Environment.NewLine + "---" + Environment.NewLine, traces);
        }
    }

    public static class EnumExtensions
    {
        /// <summary>The text of the value's Description attribute, or its name.</summary>
        public static string GetDescription(this Enum value)
        {
            // GetField finds nothing for a value that is not one named member, such as combined
            // flags "A, B" or an undefined number. In that case the plain ToString text is
            // returned.
            var field = value.GetType().GetField(value.ToString());
            var attribute = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return attribute?.Description ?? value.ToString();
        }
    }

    public static class DateTimeHelper
    {
        public static DateTime Now()
        {
            return DateTime.Now;
        }
    }
}

namespace Elderix.Utilities.v45
{
    public static class ObjectExtensions
    {
        /// <summary>The item as a sequence of one.</summary>
        public static IEnumerable<T> AsEnumerable<T>(this T item)
        {
            // This is an iterator, so the item is produced only when the sequence is enumerated,
            // and again on each enumeration.
            yield return item;
        }
    }
}
