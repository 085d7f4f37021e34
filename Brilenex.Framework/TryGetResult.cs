namespace Brilenex.Framework
{
    /// <summary>
    /// Makes <see cref="TryGetResult{T}"/> instances.
    /// </summary>
    public static class TryGetResult
    {
        /// <summary>
        /// A look-up that found <paramref name="value"/>.
        /// </summary>
        public static TryGetResult<T> Found<T>(T value)
        {
            return new TryGetResult<T>(true, value);
        }

        /// <summary>
        /// A look-up that found nothing.
        /// </summary>
        public static TryGetResult<T> NotFound<T>()
        {
            return new TryGetResult<T>(false, default(T));
        }
    }
}
