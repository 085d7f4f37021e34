/*
 * Sends a GET request to the relative "convert" endpoint through the TinyRestClient shared by
 * FixerIOApiClient, with the access key, both currency codes and the amount as query parameters,
 * and deserializes the reply into ConvertResponse.
 */
using FixerIO.Apis.Responses;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Tiny.RestClient;

namespace FixerIO.Apis
{
    public class ConvertApi : IConvertApi
    {
        private readonly TinyRestClient _client;

        public ConvertApi(TinyRestClient client) => _client = client;

        /// <summary>
        /// Codes are uppercased with the invariant culture, so "usd" goes out as "USD"; a null code
        /// throws NullReferenceException before any request is sent.
        /// </summary>
        public Task<ConvertResponse> ConvertAsync(string fromCurrency, string toCurrency, double amount, CancellationToken cancellationToken = default)
            => _client.GetRequest("convert")
                .AddQueryParameter("access_key", ConfigurationTokens.ApiKey)
                .AddQueryParameter("from", fromCurrency.ToUpperInvariant())
                .AddQueryParameter("to", toCurrency.ToUpperInvariant())
                .AddQueryParameter("amount", amount)
                .ExecuteAsync<ConvertResponse>(cancellationToken);
    }
}
