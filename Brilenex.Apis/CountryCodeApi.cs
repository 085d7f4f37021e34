/*
 * Asks the main backend which country the request came from, with a parameterless GET to
 * user/country whose reply is deserialized into a CountryCodeResponse.
 */
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Apis.Abstract;
using Brilenex.Apis.Responses;
using Tiny.RestClient;

namespace Brilenex.Apis
{
    public class CountryCodeApi : ApiBase, ICountryCodeApi
    {
        public CountryCodeApi(TinyRestClient client) : base(client)
        {
        }

        public Task<CountryCodeResponse> GetAsync(CancellationToken cancellationToken = default)
            => Client.GetRequest("user/country").ExecuteAsync<CountryCodeResponse>(cancellationToken);
    }
}
