using System;
using System.Text;

namespace Brilenex.Framework.Exceptions
{
    /// <summary>
    /// Exception helpers.
    /// </summary>
    public static class ExceptionExtensions
    {
        /// <summary>
        /// The messages of the exception and all its inner exceptions, one "Type: message" line each, outermost first,
        /// with each stack trace after its line when <paramref name="includeStackTrace"/> is true.
        /// Aggregate exceptions list all their inner exceptions.
        /// </summary>
        public static string ExpandInnerExceptions(this Exception exception, bool includeStackTrace)
        {
            var builder = new StringBuilder();
            Append(builder, exception, includeStackTrace, 0);
            return builder.ToString().TrimEnd();
        }

        private static void Append(StringBuilder builder, Exception exception, bool includeStackTrace, int depth)
        {
            if (exception == null)
            {
                return;
            }

            builder.Append(' ', depth * 2).Append(exception.GetType().FullName).Append(": ").AppendLine(exception.Message);
            if (includeStackTrace && exception.StackTrace != null)
            {
                builder.AppendLine(exception.StackTrace);
            }

            if (exception is AggregateException aggregate)
            {
                foreach (var inner in aggregate.InnerExceptions)
                {
                    Append(builder, inner, includeStackTrace, depth + 1);
                }
            }
            else
            {
                Append(builder, exception.InnerException, includeStackTrace, depth + 1);
            }
        }
    }
}
