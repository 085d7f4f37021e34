/*
 * Reports install-funnel events to a partner service and fetches bidder offers from it, using a
 * dedicated client with an 8-second default timeout. Each event method builds a GET whose path
 * ends with a partner or offer id and carries clickId as a query parameter. That GET goes to
 * ExecuteWithHttpResponseAsync, which checks only the status code. Send failures, non-success
 * statuses and cancellations come back as a failed TryResult rather than an exception. The
 * installer-complete event reuses the install-finish route, passing pid as its generic id.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Apis.Responses;
using Brilenex.Framework;
using Brilenex.Framework.Extensions;
using Tiny.RestClient;

namespace Brilenex.Apis
{
    public class InstallPartnersApi : IInstallPartnersApi
    {
        /// <summary>
        /// Every route below is relative to this base address.
        /// </summary>
        private const string BaseLink = "https://install.partners/";
        /// <summary>
        /// This is the default for event calls. The offer query overrides it with the shorter limit
        /// below.
        /// </summary>
        private static readonly TimeSpan ClientTimeout = TimeSpan.FromSeconds(8);
        private static readonly TimeSpan FastClientTimeout = TimeSpan.FromSeconds(4);

        private readonly TinyRestClient _client;

        public InstallPartnersApi()
        {
            SecurityProtocolHelper.Setup();
            // Each instance creates its own HttpClient, so this client shares neither the backend
            // client nor its User-Agent header.
            _client = new TinyRestClient(new System.Net.Http.HttpClient(), BaseLink);
            _client.Settings.DefaultTimeout = ClientTimeout;
        }

        /// <summary>
        /// Asks for the offers bid for pid under the given clickId, allowing only 4 seconds. The
        /// deserialized list becomes the successful result.
        /// </summary>
        public async Task<TryResult<List<InstallPartnersOfferResponse>>> GetOffersAsync(
            string pid,
            string clickId,
            CancellationToken cancellationToken = default)
        {
            try
            {
                // pid is concatenated as the last path segment as-is; for example, pid "42" gives
                // CPAActions/BidderOffers/42.
                return await _client.GetRequest("CPAActions/BidderOffers/" + pid)
                                    .AddQueryParameter("clickId", clickId).WithTimeout(FastClientTimeout)
                                    .ExecuteAsync<List<InstallPartnersOfferResponse>>(cancellationToken)
                                    .ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                // Any exception, including a cancellation or a timeout, is turned into a failed
                // result instead of propagating.
                return exception.ToFailedTryResult();
            }
        }

        /// <summary>
        /// Sends First запуск
        /// </summary>
        public async Task<TryResult> SendFirstRunEventAsync(string pid, string clickId, CancellationToken cancellationToken = default)
            => await ExecuteWithHttpResponseAsync(_client.GetRequest("CPAActions/FirstRun/" + pid)
                                                                   .AddQueryParameter("clickId", clickId), cancellationToken).ConfigureAwait(false);

        /// <summary>
        /// Старт Установки
        /// </summary>
        public async Task<TryResult> SendInstallerStartEventAsync(
            string pid,
            string clickId,
            CancellationToken cancellationToken = default)
            => await ExecuteWithHttpResponseAsync(_client.GetRequest("CPAActions/InstallStart/" + pid)
                                                                   .AddQueryParameter("clickId", clickId), cancellationToken).ConfigureAwait(false);

        /// <summary>
        /// Установка Завершена
        /// </summary>
        public Task<TryResult> SendInstallerCompleteEventAsync(
            string pid,
            string clickId,
            CancellationToken cancellationToken = default)
            => SendOfferInstallFinishEventAsync(pid, clickId, cancellationToken);

        /// <summary>
        /// Empty Preload, Отказ
        /// </summary>
        public async Task<TryResult> SendOfferRejectedEventAsync(
            string genericId,
            string clickId,
            string reason,
            CancellationToken cancellationToken = default)
            => await ExecuteWithHttpResponseAsync(_client.GetRequest("Installer/BidderRejected/" + genericId)
                                                                   .AddQueryParameter("clickId", clickId)
                                                                   .AddQueryParameter("reason", reason), cancellationToken).ConfigureAwait(false);

        /// <summary>
        /// Дисплей
        /// </summary>
        public async Task<TryResult> SendOfferImpressionEventAsync(
            string genericId,
            string clickId,
            CancellationToken cancellationToken = default)
            => await ExecuteWithHttpResponseAsync(_client.GetRequest("CPAActions/impression/" + genericId)
                                                                   .AddQueryParameter("clickId", clickId), cancellationToken).ConfigureAwait(false);

        /// <summary>
        /// Клик
        /// </summary>
        public async Task<TryResult> SendOfferAcceptedEventAsync(
            string genericId,
            string clickId,
            CancellationToken cancellationToken = default)
            => await ExecuteWithHttpResponseAsync(_client.GetRequest("CPAActions/click/" + genericId)
                                                                   .AddQueryParameter("clickId", clickId), cancellationToken).ConfigureAwait(false);

        /// <summary>
        /// Установка завершилась
        /// </summary>
        public async Task<TryResult> SendOfferInstallFinishEventAsync(
            string genericId,
            string clickId,
            CancellationToken cancellationToken = default)
            => await ExecuteWithHttpResponseAsync(
                   _client.GetRequest("CPAActions/InstallCompleted/" + genericId)
                          .AddQueryParameter("clickId", clickId), cancellationToken).ConfigureAwait(false);

        /// <summary>
        /// Shared sender for the event methods: it succeeds only on a 2xx status and never reads
        /// the response body.
        /// </summary>
        private static async Task<TryResult> ExecuteWithHttpResponseAsync(
            IExecutableRequest request,
            CancellationToken cancellationToken = default)
        {
            try
            {
                // The using declaration disposes the response message when the method leaves,
                // whichever path it takes.
                using var result = await request.ExecuteAsHttpResponseMessageAsync(cancellationToken).ConfigureAwait(false);
                // Throws for any status outside 200-299, which the catch turns into a failure.
                // Without this line an error status would be reported as success.
                result.EnsureSuccessStatusCode();
                return TryResult.Success;
            }
            catch (Exception exception)
            {
                // The request is built by the caller before this method runs, so exceptions raised
                // while building it are not caught here.
                return exception.ToFailedTryResult();
            }
        }
    }
}
