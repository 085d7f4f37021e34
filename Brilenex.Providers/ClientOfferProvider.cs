/*
 * Fetches offers from the offer API and wraps the outcome in a TryResult, so callers check
 * IsFaulted instead of catching exceptions.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Apis;
using Brilenex.Apis.Responses;
using Brilenex.Framework;
using JetBrains.Annotations;

namespace Brilenex.Providers
{
    [UsedImplicitly]
    public class ClientOfferProvider : IClientOfferProvider
    {
        private readonly IOfferApi _offerApi;

        public ClientOfferProvider(IOfferApi offerApi)
        {
            _offerApi = offerApi;
        }

        public async Task<TryResult<OfferResponse>> GetOffersAsync(CancellationToken cancellationToken = default)
        {
            try
            {
                var response = await _offerApi.GetAsync(cancellationToken).ConfigureAwait(false);
                return new TryResult<OfferResponse>(response);
            }
            catch (Exception ex)
            {
                // Cancellation through the token is also caught here and returned as a faulted
                // result rather than rethrown.
                return new TryResult<OfferResponse>(ex);
            }
        }
    }
}
