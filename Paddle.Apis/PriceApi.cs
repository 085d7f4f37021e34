/*
 * Sends a GET to the prices endpoint with the requested product ids and an optional customer
 * country, then deserializes the JSON reply into a SubscriptionPriceResponse. The TinyRestClient
 * passed to the constructor decides the base address.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Paddle.Apis.Responses;
using Tiny.RestClient;

namespace Paddle.Apis
{
    public interface IPriceApi
    {
        Task<SubscriptionPriceResponse> GetAsync(
            IReadOnlyCollection<string> productIds,
            string countryCode = null,
            CancellationToken cancellationToken = default(CancellationToken));
    }

    public class PriceApi : IPriceApi
    {
        private readonly TinyRestClient _client;

        public PriceApi(TinyRestClient client)
        {
            _client = client;
        }

        public Task<SubscriptionPriceResponse> GetAsync(
            IReadOnlyCollection<string> productIds, 
            string countryCode = null,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // Null and empty id lists are both rejected before any request is built, with
            // different exception types.
            if (productIds == null)
            {
                throw new ArgumentNullException(nameof(productIds));
            }

            if (productIds.Count == 0)
            {
                throw new ArgumentOutOfRangeException(nameof(productIds));
            }

            // Ids are joined with commas and no spaces, so the ids "12" and "34" become
            // product_ids=12,34.
            var request = _client.GetRequest("prices")
                .AddQueryParameter("product_ids", String.Join(",", productIds));

            // Null, empty or whitespace-only codes add no customer_country parameter.
            if (!String.IsNullOrWhiteSpace(countryCode))
            {
                request.AddQueryParameter("customer_country", countryCode);
            }

            // The token is passed through, so cancelling it cancels the HTTP call.
            return request.ExecuteAsync<SubscriptionPriceResponse>(cancellationToken);
        }
    }
}
