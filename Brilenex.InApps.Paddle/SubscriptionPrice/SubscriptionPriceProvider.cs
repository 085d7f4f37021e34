/*
 * Serves plan prices from an in-memory cache. It fills the cache from the wrapped price service
 * and falls back to a fixed USD table when the fetch fails. Reads go through UpdateCacheAsync,
 * which under an async lock fetches only when a requested plan is not yet cached and overwrites
 * cached entries with the reply. The provider also implements the service interface itself and
 * exposes the wrapped service's ProductIds.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Framework;
using Brilenex.Growth;
using Brilenex.InApps.Paddle.Cache;
using Brilenex.InApps.Paddle.Models;
using Brilenex.InApps.Paddle.Models.Enums;
using Brilenex.Threading;

namespace Brilenex.InApps.Paddle.SubscriptionPrice
{
    public class SubscriptionPriceProvider : ISubscriptionPriceProvider, ISubscriptionPriceService
    {
        private readonly ISubscriptionPriceService _subscriptionPriceService;
        private readonly PaddleSubscriptionPriceCache _cache;
        /// <summary>
        /// Serializes cache checks and refills so concurrent callers do not fetch at the same time.
        /// A caller that waited on a refill then finds the plans cached and skips the request.
        /// </summary>
        private readonly AsyncLock _lock;

        public IReadOnlyDictionary<SubscriptionType, string> ProductIds => _subscriptionPriceService.ProductIds;

        /// <summary>
        /// Returned only when the update fails. In the test group the constructor replaces it,
        /// changing the prices of OneMonth, ThreeMonths and Infinite.
        /// </summary>
        private IReadOnlyCollection<Models.SubscriptionPrice> DefaultSubscriptionPrices { get; } =
            new[]
            {
                Models.SubscriptionPrice.USD(SubscriptionType.OneMonth, 7.99),            
                Models.SubscriptionPrice.USD(SubscriptionType.OneMonthWithTrial, 0),      
                Models.SubscriptionPrice.USD(SubscriptionType.ThreeMonths, 18.99),         
                Models.SubscriptionPrice.USD(SubscriptionType.Year, 22.99),                
                Models.SubscriptionPrice.USD(SubscriptionType.Infinite, 29),           
                Models.SubscriptionPrice.USD(SubscriptionType.OneMonth905, 9.99),      
                Models.SubscriptionPrice.USD(SubscriptionType.ThreeMonths905, 19.99),      
                Models.SubscriptionPrice.USD(SubscriptionType.Infinite905, 34.99),         
            };
        
        public SubscriptionPriceProvider(ISubscriptionPriceService subscriptionPriceService, IGrowthProvider growthProvider)
        {
            _subscriptionPriceService = subscriptionPriceService;
            _cache = new PaddleSubscriptionPriceCache();
            _lock = new AsyncLock();
            if (growthProvider.GetCheckResult("ab_test_10112").IsTestGroup())
            {
                DefaultSubscriptionPrices = new[]
                {
                    Models.SubscriptionPrice.USD(SubscriptionType.OneMonth, 9.99),
                    Models.SubscriptionPrice.USD(SubscriptionType.OneMonthWithTrial, 0),
                    Models.SubscriptionPrice.USD(SubscriptionType.ThreeMonths, 22.99),
                    Models.SubscriptionPrice.USD(SubscriptionType.Year, 22.99),
                    Models.SubscriptionPrice.USD(SubscriptionType.Infinite, 28.99),
                    Models.SubscriptionPrice.USD(SubscriptionType.OneMonth905, 9.99),
                    Models.SubscriptionPrice.USD(SubscriptionType.ThreeMonths905, 19.99),
                    Models.SubscriptionPrice.USD(SubscriptionType.Infinite905, 34.99),
                };
            }
        }

        private static readonly IReadOnlyCollection<SubscriptionType> SubscriptionTypes = new[]
        {
            SubscriptionType.OneMonth,SubscriptionType.OneMonthWithTrial,SubscriptionType.ThreeMonths,SubscriptionType.Year,SubscriptionType.Infinite,SubscriptionType.OneMonth905,SubscriptionType.ThreeMonths905,SubscriptionType.Infinite905
        };
        
        /// <summary>
        /// Returns a true TryResult both after a refill and when nothing needed fetching. An
        /// exception from the fetch becomes a faulted TryResult, and entries cached earlier stay in
        /// place.
        /// </summary>
        public async Task<TryResult<bool>> UpdateCacheAsync(IReadOnlyCollection<SubscriptionType> products = null,
            string countryCode = null, CancellationToken cancellationToken = default)
        {
            // Null means all eight plans.
            products ??= SubscriptionTypes;
            using (await _lock.LockAsync(cancellationToken).ConfigureAwait(false))
            {
                // The cache is keyed by plan type only, so once every requested plan is present, a
                // different countryCode causes no new fetch.
                if (products.All(p => _cache.Contains(p)) is false)
                {
                    try
                    {
                        var response = await _subscriptionPriceService.GetSubscriptionPriceAsync(
                                products, countryCode, cancellationToken)
                            .ConfigureAwait(false);
                        foreach (var subscriptionPrice in response)
                        {
                            // The existing entry is removed before Add so that a refreshed price
                            // replaces the old one.
                            if(_cache.Contains(subscriptionPrice.ProductType)) 
                                _cache.Remove(subscriptionPrice.ProductType);
                            _cache.Add(subscriptionPrice.ProductType, subscriptionPrice);
                        }
                    } catch (System.Exception e) { return new TryResult<bool>(e); }
                }
            }

            return new TryResult<bool>(true);
        }

        public async Task<IReadOnlyCollection<Models.SubscriptionPrice>> GetSubscriptionPriceAsync(
            IReadOnlyCollection<SubscriptionType> products, 
            string countryCode = null, CancellationToken cancellationToken = default)
        {
            // The update always covers all plans, not just the requested ones, so a single call
            // fills the cache for later requests.
            var updateCacheResult = 
                await UpdateCacheAsync(countryCode: countryCode, cancellationToken: cancellationToken)
                    .ConfigureAwait(false);
            
            // Example: asking for Year with an empty cache fetches all plans and returns the
            // cached Year price; if that fetch fails, the default USD 22.99 is returned instead.
            // Plans the reply left out are absent from a successful result.
            return updateCacheResult.IsFaulted 
                ? DefaultSubscriptionPrices.Where(s => products.Contains(s.ProductType)).ToArray() 
                : _cache.GetAll().Where(s => products.Contains(s.ProductType)).ToArray();
        }
    }
}
