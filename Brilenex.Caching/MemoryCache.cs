/*
 * Wraps a string-keyed UnlimitedMemoryCache in a typed cache that derived classes specialize.
 * Every public call turns its key into a string with GetKeyString. Each stored entry gets its
 * policy from GetCacheItemPolicy, whose callback parses the string key back with ParseKeyString
 * and raises Removed. The read methods cast entries to TValue, so a stored object of another type
 * reads as null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;
using Brilenex.Framework;
using Brilenex.Framework.Collections;

namespace Brilenex.Caching
{
    public abstract class MemoryCache<TKey, TValue> where TValue : class
    {
        public event EventHandler<EventArgs<Tuple<TKey, TValue>>> Removed;

        protected readonly UnlimitedMemoryCache Cache;
        /// <summary>
        /// Must invert GetKeyString, or Removed reports keys that differ from those passed to Add.
        /// </summary>
        protected abstract TKey ParseKeyString(string key);

        public MemoryCache(string name)
        {
            Cache = new UnlimitedMemoryCache(name);
        }

        public bool Add(TKey key, TValue value)
        {
            var policy = GetCacheItemPolicy(key, value);
            var stringKey = GetKeyString(key);
            // AddOrGetExisting returns null only when the key was new; otherwise it keeps the old
            // entry, so Set below replaces it and Add returns false.
            var added = Cache.AddOrGetExisting(stringKey, value, policy) == null;

            if(!added)
                Cache.Set(stringKey, value, policy);

            return added;
        }

        public TValue Remove(TKey key)
        {
            return Cache.Remove(GetKeyString(key)) as TValue;
        }

        public TValue Get(TKey key)
        {
            return Cache.Get(GetKeyString(key)) as TValue;
        }

        public bool TryGet(TKey key, out TValue value)
        {
            // True whenever an entry exists, even if its value is not a TValue and comes back
            // null.
            var cacheItem = Cache.GetCacheItem(GetKeyString(key));
            value = cacheItem?.Value as TValue;
            return cacheItem != null;
        }

        public IReadOnlyCollection<TValue> GetAll()
        {
            // Entries holding other types are skipped, and ToArray copies the rest so later cache
            // changes don't alter the result.
            return Cache.Select(c => c.Value).OfType<TValue>().ToArray();
        }

        public bool Contains(TKey key)
        {
            return Cache.Contains(GetKeyString(key));
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            var stringKey = GetKeyString(key);

            var cacheEntry = Cache.GetCacheItem(stringKey);

            if (cacheEntry != null)
            {
                value = cacheEntry.Value as TValue;
                return true;
            }

            value = default(TValue);
            return false;
        }

        private void RemovedCallback(CacheEntryRemovedArguments arguments)
        {
            var value = arguments.CacheItem.Value as TValue;

            RaiseRemoved(ParseKeyString(arguments.CacheItem.Key), value);
        }
        
        private void RaiseRemoved(TKey key, TValue value)
        {
            Removed?.Invoke(this, new EventArgs<Tuple<TKey, TValue>>(Tuple.Create(key, value)));
        }

        protected virtual string GetKeyString(TKey key)
        {
            return key.ToString();
        }

        protected virtual CacheItemPolicy GetCacheItemPolicy(TKey key, TValue value)
        {
            var policy = new CacheItemPolicy();
            // Overrides that build their own policy must keep this callback, or Removed is no
            // longer raised.
            policy.RemovedCallback = RemovedCallback;
            return policy;
        }

        public CacheEntryChangeMonitor CreateCacheEntryChangeMonitor(TKey key)
        {
            return Cache.CreateCacheEntryChangeMonitor(GetKeyString(key).AsArray());
        }

        public CacheEntryChangeMonitor CreateCacheEntryChangeMonitor(params TKey[] keys)
        {
            return Cache.CreateCacheEntryChangeMonitor(keys.Select(GetKeyString).ToArray());
        }
    }
}
