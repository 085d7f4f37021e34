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
        /// The messages of the exception and its inner exceptions, one "Type: message" line each, outermost first,
        /// with each stack trace after its line when <paramref name="includeStackTrace"/> is true.
        /// </summary>
        public static string ExpandInnerExceptions(this Exception exception, bool includeStackTrace)
        {
            var builder = new StringBuilder();
            for (var current = exception; current != null; current = current.InnerException)
            {
                builder.Append(current.GetType().FullName).Append(": ").AppendLine(current.Message);
                if (includeStackTrace && current.StackTrace != null)
                {
                    builder.AppendLine(current.StackTrace);
                }
            }

            return builder.ToString().TrimEnd();
        }
    }
}
