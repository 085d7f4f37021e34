/*
 * Fetches the current offer and takes no input except an optional cancellation token.
 */
using Brilenex.Apis.Responses;
using System.Threading;
using System.Threading.Tasks;

namespace Brilenex.Apis
{
    public interface IOfferApi
    {
        Task<OfferResponse> GetAsync(CancellationToken cancellationToken = default);
    }
}
