using System;

namespace Brilenex.Framework
{
    /// <summary>
    /// Outcome of an operation that returns a value: either the value or the exception that made it fail.
    /// Not derived from <see cref="TryResult"/> so that a <see cref="TryResult"/> can be converted to it.
    /// </summary>
    public class TryResult<T>
    {
        /// <summary>
        /// Creates a successful result holding <paramref name="value"/>.
        /// </summary>
        public TryResult(T value)
        {
            Value = value;
        }

        /// <summary>
        /// Creates a failed result.
        /// </summary>
        public TryResult(Exception exception)
        {
            Exception = exception;
        }

        /// <summary>
        /// The value on success; default on failure.
        /// </summary>
        public T Value { get; }

        /// <summary>
        /// True when the operation failed; <see cref="Exception"/> then tells why.
        /// </summary>
        public bool IsFaulted => Exception != null;

        /// <summary>
        /// The failure, or null on success.
        /// </summary>
        public Exception Exception { get; }

        /// <summary>
        /// Drops the payload and keeps the outcome, so a failure can be handed on as a result of another type.
        /// </summary>
        public TryResult ChangePayload()
        {
            return IsFaulted ? new TryResult(Exception) : TryResult.Success;
        }

        /// <summary>
        /// Carries a failure over; a successful <see cref="TryResult"/> becomes a success with the default value.
        /// </summary>
        public static implicit operator TryResult<T>(TryResult result)
        {
            if (result == null)
            {
                return null;
            }

            return result.IsFaulted ? new TryResult<T>(result.Exception) : new TryResult<T>(default(T));
        }

        /// <summary>
        /// Wraps a value in a successful result.
        /// </summary>
        public static implicit operator TryResult<T>(T value)
        {
            return new TryResult<T>(value);
        }
    }
}
