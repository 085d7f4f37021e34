using System;

namespace Brilenex.Framework
{
    /// <summary>
    /// Outcome of an operation that returns nothing: either a success or the exception that made it fail.
    /// </summary>
    public class TryResult
    {
        /// <summary>
        /// The shared successful result.
        /// </summary>
        public static TryResult Success { get; } = new TryResult(null);

        /// <summary>
        /// Creates a result; a null exception means success.
        /// </summary>
        public TryResult(Exception exception)
        {
            Exception = exception;
        }

        /// <summary>
        /// True when the operation failed; <see cref="Exception"/> then tells why.
        /// </summary>
        public bool IsFaulted => Exception != null;

        /// <summary>
        /// The failure, or null on success.
        /// </summary>
        public Exception Exception { get; }
    }
}
