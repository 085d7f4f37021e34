namespace Brilenex.Framework
{
    /// <summary>
    /// Outcome of a look-up: whether something was found and, if so, its value.
    /// Made through <see cref="TryGetResult.Found{T}"/> and <see cref="TryGetResult.NotFound{T}"/>.
    /// </summary>
    public sealed class TryGetResult<T>
    {
        internal TryGetResult(bool isFound, T value)
        {
            IsFound = isFound;
            Value = value;
        }

        /// <summary>
        /// True when the value was found.
        /// </summary>
        public bool IsFound { get; }

        /// <summary>
        /// The found value; default when not found.
        /// </summary>
        public T Value { get; }
    }
}
