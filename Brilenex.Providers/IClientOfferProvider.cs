/*
 * Contract for fetching the offer response as a TryResult, with an optional cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Apis.Responses;
using Brilenex.Framework;

namespace Brilenex.Providers
{
    public interface IClientOfferProvider
    {
        Task<TryResult<OfferResponse>> GetOffersAsync(CancellationToken cancellationToken = default);
    }
}
