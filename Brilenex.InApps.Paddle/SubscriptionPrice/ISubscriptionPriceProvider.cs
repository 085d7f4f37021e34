/*
 * Extends the price-reading contract with a cache refresh. Every argument is optional, and the
 * outcome is wrapped in a TryResult flag rather than thrown.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Framework;
using Brilenex.InApps.Paddle.Models;
using Brilenex.InApps.Paddle.Models.Enums;

namespace Brilenex.InApps.Paddle.SubscriptionPrice
{
    public interface ISubscriptionPriceProvider : ISubscriptionPriceService
    {
        Task<TryResult<bool>> UpdateCacheAsync(
            IReadOnlyCollection<SubscriptionType> products = null,
            string countryCode = null,
            CancellationToken cancellationToken = new CancellationToken());
    }
}
