/*
 * In-memory cache of track info keyed by a string, built on the shared MemoryCache base under its
 * own name. Each entry gets an absolute expiry five minutes after its policy is built, that is,
 * when it is stored, however often it is read.
 */
using System;
using System.Runtime.Caching;
using Brilenex.Caching;
using Brilenex.Ytdl.Model;

namespace Brilenex.Ytdl
{
    public class YtdlTrackInfoCache : MemoryCache<string, YtdlTrackInfo>, IDisposable
    {
        private static readonly TimeSpan AbsoluteExpiration = TimeSpan.FromMinutes(5);

        public YtdlTrackInfoCache() : base(nameof(YtdlTrackInfoCache))
        {
        }

        protected override CacheItemPolicy GetCacheItemPolicy(string key, YtdlTrackInfo value)
        {
            var cacheItemPolicy = base.GetCacheItemPolicy(key, value);
            cacheItemPolicy.AbsoluteExpiration = DateTime.UtcNow.Add(AbsoluteExpiration);
            return cacheItemPolicy;
        }

        protected override string? ParseKeyString(string key) => key;

        public void Dispose()
        {
            Cache?.Dispose();
        }
    }
}
