/*
 * Wraps an HttpClient and base URL in a single TinyRestClient and exposes a ConvertApi bound to
 * that client.
 */
using System.Net.Http;
using Tiny.RestClient;

namespace FixerIO.Apis
{
    public class FixerIOApiClient : IFixerIOApiClient
    {
        private const string ApiUrl = "https://data.fixer.io/api/";

        public IConvertApi ConvertApi { get; }

        /// <summary>
        /// Creates its own HttpClient and targets the fixed Fixer API base address.
        /// </summary>
        public FixerIOApiClient() : this(new HttpClient(), ApiUrl) { }

        public FixerIOApiClient(HttpClient httpClient, string baseUrl)
        {
            var client = new TinyRestClient(httpClient, baseUrl);
            ConvertApi = new ConvertApi(client);
        }
    }
}
