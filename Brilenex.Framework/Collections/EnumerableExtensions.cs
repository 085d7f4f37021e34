using System;
using System.Collections.Generic;
using System.Linq;

namespace Brilenex.Framework.Collections
{
    /// <summary>
    /// Sequence helpers.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// True when the sequence is null or has no element.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            return source == null || !source.Any();
        }

        /// <summary>
        /// Projects every element into a new array.
        /// </summary>
        public static TResult[] SelectArray<T, TResult>(this IEnumerable<T> source, Func<T, TResult> selector)
        {
            return source.Select(selector).ToArray();
        }

        /// <summary>
        /// Runs <paramref name="action"/> on every element in order.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }

        /// <summary>
        /// The sequence without the elements equal to <paramref name="item"/>.
        /// </summary>
        public static IEnumerable<T> ExceptItem<T>(this IEnumerable<T> source, T item)
        {
            var comparer = EqualityComparer<T>.Default;
            return source.Where(element => !comparer.Equals(element, item));
        }

        /// <summary>
        /// An array holding the single <paramref name="item"/>.
        /// </summary>
        public static T[] AsArray<T>(this T item)
        {
            return new[] { item };
        }
    }
}
