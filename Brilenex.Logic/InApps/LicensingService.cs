/*
 * Holds the app's current licensing state and keeps it up to date from the license checker.
 * Construction queues an availability check on the thread pool. Both public checks go through one
 * shared update path. That path compares the result with the held flag and license info, raises
 * change events through the UI dispatcher and records the licensed flag in analytics. A failed
 * check does not clear a licensed state.
 */
using Brilenex.Analytics.Models;
using Brilenex.Analytics.Amplitude;
using Brilenex.Logic.Dispatcher;
using Brilenex.Logic.InApps.Checkers;
using Brilenex.Logic.InApps.Models;
using Brilenex.Analytics.Providers;
using System;
using Brilenex.Identification;
using Brilenex.Framework;
using System.Threading.Tasks;

namespace Brilenex.Logic.InApps
{
    public class LicensingService : ILicensingService, ILicenseStatusProvider
    {
        private readonly IInAppProductLicenseChecker _inAppProductLicenseChecker;
        private readonly IClientIdProvider _clientIdProvider;
        private readonly IDispatcherHelper _dispatcherHelper;
        private readonly IAmplitudeTracker _amplitudeTracker;

        /// <summary>
        /// Starts false, so the first active result counts as a change and raises StatusChanged.
        /// </summary>
        private bool _isLicensed;

        /// <summary>
        /// Null until a successful check returns info; compared by value through LicenseInfo's
        /// Equals override.
        /// </summary>
        private LicenseInfo _licenseInfo;

        public LicensingService(IInAppProductLicenseChecker inAppProductLicenseChecker, IClientIdProvider clientIdProvider, IDispatcherHelper dispatcherHelper, IAmplitudeTracker amplitudeTracker)
        {
            _inAppProductLicenseChecker = inAppProductLicenseChecker;
            _clientIdProvider = clientIdProvider;
            _dispatcherHelper = dispatcherHelper;
            _amplitudeTracker = amplitudeTracker;

            // The check is not awaited, so GetIsLicensed can return false until it completes and
            // StatusChanged reports the result.
            Task.Run(CheckSubscriptionAvailableAsync);
        }

        public event EventHandler<LicenseStatusChangedEventArgs> StatusChanged;

        public event EventHandler<LicenseInfoChangedEventArgs> LicenseInfoChanged;

        public bool GetIsLicensed()
        {
            return _isLicensed;
        }

        public LicenseInfo GetLicenseInfo()
        {
            return _licenseInfo;
        }

        public Task<TryResult<bool>> CheckSubscriptionAvailableAsync()
        {
            return CheckAndUpdateIsLicenseActive(_inAppProductLicenseChecker.CheckSubscriptionAvailableAsync(_clientIdProvider.GetClientId()));
        }

        public Task<TryResult<bool>> CheckSubscriptionLicenseKeyAsync(string licenseKey)
        {
            return CheckAndUpdateIsLicenseActive(_inAppProductLicenseChecker.CheckSubscriptionLicenseKeyAsync(licenseKey, _clientIdProvider.GetClientId()));
        }

        private async Task<TryResult<bool>> CheckAndUpdateIsLicenseActive(Task<TryResult<LicenseStatus>> requestFunc)
        {
            var result = await requestFunc.ConfigureAwait(false);
            if (result.IsFaulted)
            {
                // On failure an already licensed state is reported as success true; otherwise the
                // checker's exception is returned and the state stays unchanged.
                return _isLicensed ? new TryResult<bool>(true) : new TryResult<bool>(result.Exception);
            }

            var isActive = !result.IsFaulted && result.Value.IsActive;
            // The analytics field is updated only when the flag flips, after the status event has
            // been queued.
            if (_isLicensed != isActive)
            {
                _isLicensed = isActive;
                OnStatusChanged();
                _amplitudeTracker.AddOrUpdateUserField(Analytics.Amplitude.ConfigurationTokens.IsLicensedPropertyName, _isLicensed);
            }

            // Equals here is object.Equals, which calls LicenseInfo's override; a null Info
            // replaces a held one and raises the event.
            if (!result.IsFaulted && !Equals(_licenseInfo, result.Value.Info))
            {
                _licenseInfo = result.Value.Info;
                OnLicenseInfoChanged();
            }

            return new TryResult<bool>(_isLicensed);
        }

        protected virtual void OnStatusChanged()
        {
            // The dispatched action reads _isLicensed when it runs, not when it was queued.
            _dispatcherHelper.CheckBeginInvokeOnUI(() => StatusChanged?.Invoke(this, new LicenseStatusChangedEventArgs(_isLicensed)));
        }

        protected virtual void OnLicenseInfoChanged()
        {
            _dispatcherHelper.CheckBeginInvokeOnUI(() => LicenseInfoChanged?.Invoke(this, new LicenseInfoChangedEventArgs(_licenseInfo)));
        }
    }
}
