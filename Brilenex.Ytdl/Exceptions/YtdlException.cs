/*
 * Base error type for the library: every constructor reports the same fixed message, and any text
 * the caller supplies travels in the inner exception instead.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Brilenex.Ytdl.Exceptions
{
    [ExcludeFromCodeCoverage]
    public class YtdlException : Exception
    {
        private const string ExceptionMessage = "Ytdl exception";

        public YtdlException()
            : base(ExceptionMessage)
        {
        }

        /// <summary>
        /// The given message becomes a new inner exception, so read InnerException for detail.
        /// </summary>
        public YtdlException(string message)
            : base(ExceptionMessage, new Exception(message))
        {
        }

        public YtdlException(Exception innerException)
            : base(ExceptionMessage, innerException)
        {
        }

        public YtdlException(string message, Exception innerException)
            : base(ExceptionMessage, new Exception(message, innerException))
        {
        }
    }
}
