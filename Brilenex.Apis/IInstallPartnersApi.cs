/*
 * Fetches offers from an install-partner service and reports installer and offer events to it.
 * Every call returns a TryResult, so callers check the result to see whether the request
 * succeeded.
 */
using Brilenex.Apis.Responses;
using Brilenex.Framework;
using System.Threading;
using System.Threading.Tasks;

namespace Brilenex.Apis
{
    public interface IInstallPartnersApi
    {
        /// <summary>
        /// The offer list and the first-run, installer-start and installer-complete events are
        /// keyed by pid and clickId.
        /// </summary>
        Task<TryResult<System.Collections.Generic.List<InstallPartnersOfferResponse>>> GetOffersAsync(string pid, string clickId, CancellationToken cancellationToken = default);
        Task<TryResult> SendFirstRunEventAsync(string pid, string clickId, CancellationToken cancellationToken = default);
        Task<TryResult> SendInstallerStartEventAsync(string pid, string clickId, CancellationToken cancellationToken = default);
        Task<TryResult> SendInstallerCompleteEventAsync(string pid, string clickId, CancellationToken cancellationToken = default);
        /// <summary>
        /// Offer-level events take a genericId in place of pid along with the same clickId, and a
        /// rejection also sends a reason string.
        /// </summary>
        Task<TryResult> SendOfferRejectedEventAsync(string genericId, string clickId, string reason, CancellationToken cancellationToken = default);
        Task<TryResult> SendOfferImpressionEventAsync(string genericId, string clickId, CancellationToken cancellationToken = default);
        Task<TryResult> SendOfferAcceptedEventAsync(string genericId, string clickId, CancellationToken cancellationToken = default);
        Task<TryResult> SendOfferInstallFinishEventAsync(string genericId, string clickId, CancellationToken cancellationToken = default);
    }
}
