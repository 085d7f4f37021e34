/*
 * Fetches live plan prices from the Paddle price API and maps them back to plan types. A fixed
 * table ties each plan to a product id, and the constructor swaps in a different table when the
 * growth check puts the user in the test group. Requested plans are turned into ids and the API
 * result is checked. Each returned product then becomes a SubscriptionPrice for every plan that
 * uses its id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FixerIO.Apis;
using Brilenex.Framework.Collections;
using Brilenex.Growth;
using Brilenex.InApps.Paddle.Exceptions;
using Brilenex.InApps.Paddle.Models;
using Brilenex.InApps.Paddle.Models.Enums;
using Brilenex.InApps.Paddle.Translators;
using Paddle.Apis;

namespace Brilenex.InApps.Paddle.SubscriptionPrice
{
    public class PaddleSubscriptionPriceService : ISubscriptionPriceService
    {
        private readonly IPriceApi _paddlePriceApiClient;
        
        /// <summary>
        /// Set here and possibly replaced in the constructor. Every id lookup in this class and in
        /// the translator goes through this table, so both directions stay consistent.
        /// </summary>
        public IReadOnlyDictionary<SubscriptionType, string> ProductIds { get; } =
            new Dictionary<SubscriptionType, string>
            {
                { SubscriptionType.OneMonth, "622990" },
                { SubscriptionType.OneMonthWithTrial, "634650" },
                { SubscriptionType.ThreeMonths, "629766" },
                { SubscriptionType.Year, "629767" },
                { SubscriptionType.Infinite, "597610" },
                { SubscriptionType.OneMonth905, "638397" },
                { SubscriptionType.ThreeMonths905, "629769" },
                { SubscriptionType.Infinite905, "522051" }
            };

        public PaddleSubscriptionPriceService(IPriceApi paddlePriceApiClient, IGrowthProvider growthProvider)
        {
            _paddlePriceApiClient = paddlePriceApiClient;
            if (growthProvider.GetCheckResult("ab_test_10112").IsTestGroup())
            {
                // Test-group ids; OneMonth and OneMonth905 both map to "638397", so a returned
                // price for that id is given to both plans.
                ProductIds = new Dictionary<SubscriptionType, string>
                {
                    { SubscriptionType.OneMonth, "638397" },
                    { SubscriptionType.OneMonthWithTrial, "634650" },
                    { SubscriptionType.ThreeMonths, "709594" },
                    { SubscriptionType.Year, "629767" },
                    { SubscriptionType.Infinite, "709590" },
                    { SubscriptionType.OneMonth905, "638397" },
                    { SubscriptionType.ThreeMonths905, "629769" },
                    { SubscriptionType.Infinite905, "522051" }
                };
            }
        }

        public async Task<IReadOnlyCollection<Models.SubscriptionPrice>> GetSubscriptionPriceAsync(
            IReadOnlyCollection<SubscriptionType> products, 
            string countryCode = null, 
            CancellationToken cancellationToken = default)
        {
            // ToProductId throws IndexOutOfRangeException for a plan missing from the table,
            // before any request is sent.
            var result = await _paddlePriceApiClient.GetAsync(
                    products.SelectArray(p => p.ToProductId(ProductIds)), countryCode, cancellationToken)
                .ConfigureAwait(false);
            
            // A missing Response is treated the same as an unsuccessful flag.
            if (!result.Success || result.Response == null)
                throw new PaddleUnsuccessfulOperationResultException(
                    "Paddle Api has returned result with unsuccessful flag.");

            // Each product is first tagged with the first plan found for its id. Example: in the
            // test group, a reply for 638397 at 9.99 yields entries for both OneMonth and
            // OneMonth905, each priced 9.99.
            var prices = result.Response.Products.SelectArray(w => w.ToSubscriptionPrice(ProductIds));
            // Every plan that shares a returned product id gets that product's price.
            return prices.SelectMany(p => ProductIds.Where(id => id.Value == ProductIds[p.ProductType])
                    .Select(id => new Models.SubscriptionPrice(id.Key, p.Price, p.PriceNet, p.Currency, p.CurrencyCode)))
                .ToArray();
        }
    }
}
