using System;

namespace Brilenex.Framework.Extensions
{
    /// <summary>
    /// Makes <see cref="TryResult"/> and <see cref="TryResult{T}"/> from exceptions and values.
    /// </summary>
    public static class TryResultExtensions
    {
        /// <summary>
        /// A failed result carrying <paramref name="exception"/>.
        /// </summary>
        public static TryResult ToFailedTryResult(this Exception exception)
        {
            return new TryResult(exception);
        }

        /// <summary>
        /// A failed result of type <typeparamref name="T"/> carrying <paramref name="exception"/>.
        /// </summary>
        public static TryResult<T> ToFailedTryResult<T>(this Exception exception)
        {
            return new TryResult<T>(exception);
        }

        /// <summary>
        /// A successful result holding <paramref name="value"/>.
        /// </summary>
        public static TryResult<T> ToTryResult<T>(this T value)
        {
            return new TryResult<T>(value);
        }
    }
}
