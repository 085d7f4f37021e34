/*
 * Fetches a user's activity record from a remote lookup service over HTTP and reports the outcome
 * as a TryResult instead of throwing. The constructor builds one REST client whose JSON formatter
 * reads dates as UTC. Each call sends a GET request whose path holds a configured key and the user
 * id, and the reply is deserialized into SearchPartnersApiResponse.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Tiny.RestClient;
using Brilenex.Framework;

namespace Brilenex.Apis
{
    public class SearchPartnersApi : ISearchPartnersApi
    {
        private const string BaseLink = "https://lookup.example/";

        private readonly TinyRestClient _client;

        public SearchPartnersApi()
        {
            _client = new TinyRestClient(new HttpClient(), BaseLink);

            // DateTimeZoneHandling.Utc makes every date this formatter deserializes come back
            // converted to UTC.
            var jsonFormatter = new JsonFormatter
            {
                JsonSerializer =
                {
                    DateTimeZoneHandling = DateTimeZoneHandling.Utc
                }
            };

            // The true argument registers this formatter as the client's default, so responses are
            // read with the UTC setting above.
            _client.Settings.Formatters.Add(jsonFormatter, true);
        }

        /// <summary>
        /// Any exception, including cancellation, is caught and returned inside the result, so
        /// callers must check it.
        /// </summary>
        public async Task<TryResult<SearchPartnersApiResponse>> TryGetLpnActivityAsync(string userId, int days, string encryptedStamp, CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                var item = await _client.GetRequest($"api/{ConfigurationTokens.SearchPartnersApiKey}/lpns/{userId}")
                    .AddQueryParameter("days", days)
                    .AddQueryParameter("stamp", encryptedStamp)
                    .ExecuteAsync<SearchPartnersApiResponse>(cancellationToken).ConfigureAwait(false);

                return new TryResult<SearchPartnersApiResponse>(item);
            }
            catch (Exception ex)
            {
                return new TryResult<SearchPartnersApiResponse>(ex);
            }
        }
    }

    /// <summary>
    /// A date absent from the JSON stays at DateTime.MinValue, since these properties are not
    /// nullable.
    /// </summary>
    public class SearchPartnersApiResponse
    {
        [JsonProperty("LPN")]
        public string Lpn { get; set; }

        [JsonProperty("CreatedOn")]
        public DateTime CreatedOn { get; set; }

        [JsonProperty("LastEntry")]
        public DateTime LastEntry { get; set; }

        [JsonProperty("InstalledOn")]
        public DateTime InstalledOn { get; set; }

        [JsonProperty("UninstalledOn")]
        public DateTime UninstalledOn { get; set; }
    }

    public interface ISearchPartnersApi
    {
        Task<TryResult<SearchPartnersApiResponse>> TryGetLpnActivityAsync(string userId, int days, string encryptedStamp, CancellationToken cancellationToken = default(CancellationToken));
    }
}
