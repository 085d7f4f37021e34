using System;
using System.Collections.Generic;
using Brilenex.Caching;
using Brilenex.Framework;
using Xunit;

namespace Framework.Tests
{
    public class MemoryCacheTests
    {
        private sealed class PageCache : MemoryCache<Uri, string>
        {
            public PageCache() : base("pages-" + Guid.NewGuid())
            {
            }

            /// <summary>
            /// Stored keys are strings. This turns them back into Uri values, so handlers of
            /// Removed see typed keys.
            /// </summary>
            protected override Uri ParseKeyString(string key)
            {
                return new Uri(key);
            }
        }

        [Fact]
        public void AddGetAndRemoveByTypedKey()
        {
            var cache = new PageCache();
            var removed = new List<Tuple<Uri, string>>();
            cache.Removed += (sender, args) => removed.Add(args.Value);
            var key = new Uri("https://example.com/a");

            Assert.True(cache.Add(key, "first"));
            // Add with an equal key returns false, yet it still replaces the value, as the next
            // Get shows.
            Assert.False(cache.Add(new Uri("https://example.com/a"), "second"));
            Assert.Equal("second", cache.Get(key));
            // A missing key gives null.
            Assert.Null(cache.Get(new Uri("https://example.com/b")));

            Assert.Equal("second", cache.Remove(key));
            Assert.False(cache.Contains(key));
            // Uri overloads ==, so this compares by value, not by reference.
            Assert.Contains(removed, r => r.Item1 == key && r.Item2 == "second");
        }
    }
}
