/*
 * Caches subscription prices by subscription type in an in-memory cache named after the class.
 * Each entry gets the base policy plus a one-day absolute expiration from the moment it is stored.
 * String keys are parsed back to the enum, and unparseable names throw.
 */
using System;
using System.Runtime.Caching;
using Brilenex.Caching;
using Brilenex.InApps.Paddle.Models;
using Brilenex.InApps.Paddle.Models.Enums;

namespace Brilenex.InApps.Paddle.Cache
{
    internal class PaddleSubscriptionPriceCache: MemoryCache<SubscriptionType, Models.SubscriptionPrice>
    {
        private static readonly TimeSpan AbsoluteExpiration = TimeSpan.FromDays(1);

        public PaddleSubscriptionPriceCache() : base(nameof(PaddleSubscriptionPriceCache))
        {
            
        }

        protected override CacheItemPolicy GetCacheItemPolicy(SubscriptionType key, Models.SubscriptionPrice value)
        {
            CacheItemPolicy policy = base.GetCacheItemPolicy(key, value);
            policy.AbsoluteExpiration = DateTimeOffset.UtcNow.Add(AbsoluteExpiration);
            return policy;
        }

        protected override SubscriptionType ParseKeyString(string key)
        {
            // Parsing ignores case, so "year" and "Year" both yield Year; numeric strings are
            // accepted by Enum.TryParse as well.
            if (Enum.TryParse(key, true, out SubscriptionType subscriptionType))
            {
                return subscriptionType;
            }

            throw new ArgumentOutOfRangeException(nameof(key));
        }
    }
}
