/*
 * Hands the built checkout URL to the shell executor, then polls the licensing service until a
 * subscription is reported available or the token is cancelled. Each outcome is tracked as an
 * in-app event whose label joins a status constant with the product id, and success also stores
 * the subscription start date as an Amplitude user field. A private helper converts a net price to
 * US dollars through the money API and its deduction step. If that throws, it falls back to a
 * Fixer conversion with a local fee formula, and errors on either path are reported to the
 * exception handler, not thrown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using FixerIO.Apis;
using FixerIO.Apis.Responses;
using Brilenex.Analytics.Amplitude;
using Brilenex.Analytics.Models;
using Brilenex.Apis;
using Brilenex.Framework;
using Brilenex.InApps.Paddle.Exceptions;
using Brilenex.InApps.Paddle.Models;
using Brilenex.Logic.Analytics;
using Brilenex.Logic.Executor;
using Brilenex.Logic.Exceptions;
using Brilenex.Logic.InApps;
using Brilenex.Logic.Today;

namespace Brilenex.InApps.Paddle.Checkout
{
    public class DefaultBrowserPaddleCheckoutService : IPaddleCheckoutService
    {
        /// <summary>
        /// Flat amount subtracted only in the Fixer fallback, after the 5% cut.
        /// </summary>
        private const double PaddleFixedPart = 0.50; //$0.50
        private const double NetPriceMultiplier = 0.95; //5% removed
        private const string DefaultCurrency = "USD";
        private const string PaddleActionCategory = "InAppPurchase";
        /// <summary>
        /// Written before the product id in event labels, so product "pro" gives "fail: pro"; the
        /// success constant works the same way.
        /// </summary>
        private const string FailStatusPostfix = "fail: ";
        private const string SuccessStatusPostfix = "success: ";
        private const double PollingIntervalMilliseconds = 100;
        private readonly IShellExecutor _shellExecutor;
        private readonly ILicensingService _licensingService;
        private readonly IClientTracker _clientTracker;
        private readonly IPaddleCheckoutUrlBuilder _paddleCheckoutUrlBuilder;
        private readonly IAmplitudeTracker _amplitudeTracker;
        private readonly IExceptionHandler _exceptionHandler;
        private readonly IConvertApi _fixerConvertApi;
        private readonly ITodayService _todayService;
        private readonly IMoneyApi _moneyApi;

        public DefaultBrowserPaddleCheckoutService(IShellExecutor shellExecutor,
            ILicensingService licensingService,
            IClientTracker clientTracker,
            IPaddleCheckoutUrlBuilder paddleCheckoutUrlBuilder,
            IAmplitudeTracker amplitudeTracker,
            IExceptionHandler exceptionHandler,
            IConvertApi fixerConvertApi,
            ITodayService todayService,
            IMoneyApi moneyApi)
        {
            _shellExecutor = shellExecutor;
            _licensingService = licensingService;
            _clientTracker = clientTracker;
            _paddleCheckoutUrlBuilder = paddleCheckoutUrlBuilder;
            _amplitudeTracker = amplitudeTracker;
            _exceptionHandler = exceptionHandler;
            _fixerConvertApi = fixerConvertApi;
            _todayService = todayService;
            _moneyApi = moneyApi;
        }
        public async Task<bool> CheckoutAsync(string featureProductId,
            Models.SubscriptionPrice price,
            CancellationToken cancellationToken = new CancellationToken(),
            string coupon = null)
        {
            // The URL is opened once before polling starts, and the loop waits only for the
            // licence state to change.
            _shellExecutor.Execute(_paddleCheckoutUrlBuilder.Build(featureProductId, coupon));
            bool? isFinished = null;
            // Null before the first check; without cancellation the loop runs until the licensing
            // check returns a non-faulted true.
            while (!isFinished.HasValue || !isFinished.Value)
            {
                // Cancellation is observed only at the top of each pass, after the previous check
                // and pause. It records a fail event and returns false instead of throwing.
                if (cancellationToken.IsCancellationRequested)
                {
                    _clientTracker.TrackInAppEvent(PaddleActionCategory, $"{FailStatusPostfix}{featureProductId}");
                    return false;
                }

                var subscriptionResult = await _licensingService.CheckSubscriptionAvailableAsync().ConfigureAwait(false);
                // A faulted result counts as not finished, so licensing errors keep the loop
                // polling rather than ending checkout.
                isFinished = !subscriptionResult.IsFaulted && subscriptionResult.Value;
                // The pause also runs after the successful check, so a completed purchase returns
                // one interval later.
                await TimeSpan.FromMilliseconds(PollingIntervalMilliseconds);
            }

            // Stored with a four-digit year, then two-digit month and day, separated by hyphens.
            var startDate = await _todayService.GetAsync(cancellationToken).ConfigureAwait(false);
            _amplitudeTracker.AddOrUpdateUserField("subscription_start", $"{startDate:yyyy-MM-dd}");
            _clientTracker.TrackInAppEvent(PaddleActionCategory, $"{SuccessStatusPostfix}{featureProductId}");
            return true;
        }

        private async Task<double> ConvertPriceToUSDWithoutPaddleFixAsync(Models.SubscriptionPrice price,
            CancellationToken cancellationToken)
        {
            var priceInUSD = 0.0;

            // Amounts below one cent are treated as free, so both APIs are skipped and 0 is
            // returned.
            if (price == null || price.PriceNet < 0.01)
            {
                return priceInUSD;
            }

            try
            {
                var amount =
                    await _moneyApi.GetUsdAsync(price.PriceNet, price.CurrencyCode, cancellationToken)
                        .ConfigureAwait(false);
                // The deduction result is returned as it is, so the Fixer fee formula below does
                // not apply to this path.
                return (await _moneyApi.GetAmountAfterDeduction(amount.Amount, cancellationToken).ConfigureAwait(false)).Amount;
            }
            catch (Exception e)
            {
                // The error is reported and then swallowed, so the Fixer fallback runs next.
                _exceptionHandler.HandleException(new InAppsCheckoutException("Fixer.mp3studio exception", e));
            }

            try
            {
                ConvertResponse fixerResult =
                    await _fixerConvertApi.ConvertAsync(price.CurrencyCode,
                        DefaultCurrency,
                        price.PriceNet,
                        cancellationToken)
                        .ConfigureAwait(false);

                if (fixerResult.Success)
                {
                    // A converted 20.00 gives 20.00 × 0.95 − 0.50 = 18.50. Any result up to about
                    // 0.526 goes to zero or below and is clamped to 0.
                    var priceResult = fixerResult.Result * NetPriceMultiplier - PaddleFixedPart;
                    priceInUSD = priceResult > 0 ? priceResult : 0;
                }
                else
                {
                    // The response's error info is used when present. priceInUSD stays 0, so the
                    // method returns 0.
                    _exceptionHandler.HandleException(new InAppsCheckoutException(fixerResult.Error?.Info ??
                        "Cannot convert currency"));
                }
            }
            catch (Exception e)
            {
                _exceptionHandler.HandleException(new InAppsCheckoutException(e.Message, e));
            }

            return priceInUSD;
        }
    }
}
