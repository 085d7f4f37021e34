/*
 * Runs the search-partner check either on a repeating executor at the interval passed to the
 * constructor or on demand, with an async lock so only one check runs at a time. A check may raise
 * UseSearchForActivate, then, if the offer button flag is set, polls the provider until the plugin
 * shows recent use, asks the licensing service to recheck the subscription and clears the flag.
 * Errors inside a check are swallowed.
 */
using System;
using System.Threading.Tasks;
using Brilenex.Framework;
using Brilenex.Logic.InApps;
using Brilenex.Threading;

namespace Brilenex.Logic.SearchPartners
{
    public class SearchPartnersService : ISearchPartnersService
    {
        /// <summary>
        /// A 30-second interval exposed for callers that build the service; the constructor itself
        /// uses whatever interval it is given.
        /// </summary>
        public static readonly TimeSpan CheckIntervalTimeSpan = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Polling runs for up to 10 minutes with 15-second pauses, which allows at most 40
        /// attempts if each API call returned instantly.
        /// </summary>
        private static readonly TimeSpan InstallationCheckPeriod = TimeSpan.FromMinutes(10);
        private static readonly TimeSpan InstallationCheckDelay = TimeSpan.FromSeconds(15);
        private readonly ISearchPartnersProvider _searchPartnersProvider;
        private readonly IClock _clock;
        private readonly ILicensingService _licensingService;
        private readonly AsyncLock _asyncLock;
        private readonly RepeatableExecutor _repeatableExecutor;
        /// <summary>
        /// Once true it stays true for the instance, since no shown code ever sets it back to
        /// false; it stops any further event from this instance.
        /// </summary>
        private bool _isUseSearchForActivateSendOnce;

        public SearchPartnersService(TimeSpan checkInterval, 
                                     ISearchPartnersProvider searchPartnersProvider,
                                     IClock clock,
                                     ILicensingService licensingService)
        {
            _searchPartnersProvider = searchPartnersProvider;
            _clock = clock;
            _licensingService = licensingService;

            _asyncLock = new AsyncLock();
            // The executor and CheckAsync both call the same locked method.
            _repeatableExecutor = new RepeatableExecutor(CheckUpdateAvailableInternalAsync, checkInterval);
        }

        public event EventHandler UseSearchForActivate;

        public Task StartAutomaticCheckAsync()
        {
            return _repeatableExecutor.StartWithExecuteAsync();
        }

        public Task CheckAsync()
        {
            return CheckUpdateAvailableInternalAsync();
        }

        private async Task CheckUpdateAvailableInternalAsync()
        {
            try
            {
                using (await _asyncLock.LockAsync().ConfigureAwait(false))
                {
                    if (!_isUseSearchForActivateSendOnce)
                        _isUseSearchForActivateSendOnce = _searchPartnersProvider.IsMoreDetailsMessageShowedToday();

                    if (!_isUseSearchForActivateSendOnce)
                        await CheckIsSearchRequiredAsync().ConfigureAwait(false);

                    if (_searchPartnersProvider.OfferButtonPressedIsFlagExist())
                    {
                        // This runs inside the lock, so a manual or scheduled check can wait up to
                        // the whole polling period.
                        await CheckPluginInstallationAfterFlagViewedAsync().ConfigureAwait(false);
                    }
                }
            }
            catch { }
        }

        private async Task CheckPluginInstallationAfterFlagViewedAsync()
        {
            var checkUntilDateTime = _clock.UtcNow.Add(InstallationCheckPeriod);

            var searchRecentlyCompleted = false;
            while (_clock.UtcNow < checkUntilDateTime && !searchRecentlyCompleted)
            {
                var searchCompletedResult = await _searchPartnersProvider.IsSearchPluginUsedRecentlyAsync().ConfigureAwait(false);
                // A faulted result counts as not used yet and is retried after the delay.
                if (!searchCompletedResult.IsFaulted && searchCompletedResult.Value)
                {
                    searchRecentlyCompleted = true;
                    // A one-second pause before the subscription recheck; the loop then ends
                    // because searchRecentlyCompleted is set.
                    await Task.Delay(1000).ConfigureAwait(false);
                    await _licensingService.CheckSubscriptionAvailableAsync().ConfigureAwait(false);
                }
                else
                {
                    await Task.Delay(InstallationCheckDelay).ConfigureAwait(false);
                }
            }

            // The flag is cleared whether or not use was found before the period ran out, so
            // polling happens once per button press.
            _searchPartnersProvider.OfferButtonPressedRemoveFlag();
        }

        private async Task CheckIsSearchRequiredAsync()
        {
            var isCreatedOnExist = _searchPartnersProvider.IsCreatedOnValueExist();
            var offerButtonPressedIsFlagExist = _searchPartnersProvider.OfferButtonPressedIsFlagExist();
            var searchRecentlyUsedResult = await _searchPartnersProvider.IsSearchPluginUsedRecentlyAsync().ConfigureAwait(false);

            // Since && binds tighter than ||, this reads: flag set, or a created date is stored
            // and the activity query failed or reported no recent use.
            if (offerButtonPressedIsFlagExist || isCreatedOnExist && (searchRecentlyUsedResult.IsFaulted || !searchRecentlyUsedResult.Value))
            {
                // Set and persisted before the event is raised, so a handler that runs a check
                // again does not raise it a second time.
                _isUseSearchForActivateSendOnce = true;
                _searchPartnersProvider.MoreDetailsMessageShowed();
                OnUseSearchForActivate();
            }
        }

        protected virtual void OnUseSearchForActivate()
        {
            UseSearchForActivate?.Invoke(this, EventArgs.Empty);
        }
    }
}
