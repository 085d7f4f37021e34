/*
 * Builds a System.Runtime.Caching MemoryCache whose memory settings are raised as high as their
 * values allow.
 */
using System;
using System.Collections.Specialized;
using System.Runtime.Caching;

namespace Brilenex.Caching
{
    public class UnlimitedMemoryCache : MemoryCache
    {
        public UnlimitedMemoryCache(string name) : base(name, GetUltimateMemorySettings())
        {

        }

        /// <summary>
        /// Sets the size limit to int.MaxValue megabytes, allows all physical memory and sets the
        /// polling interval to the longest TimeSpan.
        /// </summary>
        private static NameValueCollection GetUltimateMemorySettings()
        {
            return new NameValueCollection
            {
                { "cacheMemoryLimitMegabytes", int.MaxValue.ToString() },
                { "physicalMemoryLimitPercentage", 100.ToString() },
                { "pollingInterval", TimeSpan.MaxValue.ToString() }
            };
        }
    }
}
