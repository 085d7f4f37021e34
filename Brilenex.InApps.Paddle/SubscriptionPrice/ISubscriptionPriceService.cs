/*
 * Read side of subscription pricing. It maps each subscription type to a product id string and
 * fetches prices for a set of types, with an optional country code and cancellation.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.InApps.Paddle.Models;
using Brilenex.InApps.Paddle.Models.Enums;

namespace Brilenex.InApps.Paddle.SubscriptionPrice
{
    public interface ISubscriptionPriceService
    {
        IReadOnlyDictionary<SubscriptionType, string> ProductIds { get; }

        Task<IReadOnlyCollection<InApps.Paddle.Models.SubscriptionPrice>> GetSubscriptionPriceAsync(
            IReadOnlyCollection<SubscriptionType> products,
            string countryCode = null,
            CancellationToken cancellationToken = new CancellationToken());
    }
}
