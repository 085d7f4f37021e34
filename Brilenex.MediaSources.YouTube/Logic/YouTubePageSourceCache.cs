using System;
using System.Runtime.Caching;
using Brilenex.Caching;

namespace Brilenex.MediaSources.YouTube.Logic
{
    /// <summary>
    /// Represents a in-memory cache for storing YouTube page sources. It is advisable to use this type of cache only be temporary, but you should note that this is only a suggestion.
    /// </summary>
    internal class YouTubePageSourceCache : MemoryCache<string, string>, IDisposable
    {
        /// <summary>
        /// Every cached page source expires this long after it is added, however often it is read.
        /// </summary>
        private static readonly TimeSpan AbsoluteExpiration = TimeSpan.FromMinutes(5d);

        #region CONSTRUCTORS
        public YouTubePageSourceCache()
            : base("YouTubePageSourceCache")
        {
        }

        #endregion

        /// <summary>
        /// Gets the cache item policy for a given key/value pair.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        /// <returns>The cache item policy.</returns>
        /// <remarks>
        /// <para>Derived types can override the default policy to prepare settings, that gets applied when a cache values is added.</para>
        /// <para>Inheritors can override this method to customize cache eviction strategies and more.</para>
        /// </remarks>
        protected override CacheItemPolicy GetCacheItemPolicy(string key, string value)
        {
            // Starts from the base policy so any other settings it carries are kept; only the
            // absolute expiration is replaced.
            var policy = base.GetCacheItemPolicy(key, value);
            // Computed per item at add time, so an entry added at 12:00 expires at 12:05 UTC.
            policy.AbsoluteExpiration = DateTime.UtcNow.Add(AbsoluteExpiration);
            return policy;
        }

        #region METHODS

        /// <summary>
        /// Parses the specified key string and returns a strongly typed cache key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>The strongly typed cache key.</returns>
        protected override string ParseKeyString(string key)
        {
            // Keys are already strings (the page URL), so no conversion is needed.
            return key;
        }

        #endregion

        #region IDISPOSABLE

        /// <summary>
        ///     Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // If Cache is null, nothing is disposed.
            Cache?.Dispose();
        }

        #endregion
    }
}
