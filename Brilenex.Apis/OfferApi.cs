/*
 * Fetches the offers the backend holds for this user from user/getOffers. The call asks for the
 * fast 3-second timeout instead of the shared client's default. The reply carries a country code
 * and a collection of offers.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Apis.Abstract;
using Brilenex.Apis.Responses;
using Tiny.RestClient;

namespace Brilenex.Apis
{
    public class OfferApi : ApiBase, IOfferApi
    {
        private const string OfferRoute = "user/getOffers";

        public OfferApi(TinyRestClient client) : base(client)
        {
        }

        public Task<OfferResponse> GetAsync(CancellationToken cancellationToken = default) => Client.GetRequest(OfferRoute)
                                                                                           .WithTimeout(TimeSpan.FromSeconds(ConfigurationTokens.FastTimeoutSeconds))
                                                                                           .ExecuteAsync<OfferResponse>(cancellationToken);
    }
}
