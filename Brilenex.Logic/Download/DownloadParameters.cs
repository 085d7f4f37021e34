/*
 * Tracks a daily allowance of free downloads, counts downloads made beyond it, and decides whether
 * the multi-part download factory should use a faked speed. State is loaded from settings and the
 * registry when the object is built, and it changes on each Downloaded call. UpdateSpeedParameters
 * pushes this state to IMultiPartDownloadFactory after initialization, after each download and on
 * every license status change. The total download count is kept in the registry as a string passed
 * through XorWithSalt, and it is mirrored to an Amplitude user property. Static locks serialize
 * the counter updates and let SlowDownloadsCountReached fire at most once per instance.
 */
namespace Brilenex.Logic.Download
{
    using Brilenex.Analytics.Amplitude;
    using Brilenex.Analytics.Models;
    using Brilenex.Common;
    using Brilenex.Framework;
    using Brilenex.Logic.Download.Model.Decorators;
    using Brilenex.Logic.InApps;
    using Brilenex.Logic.Today;
    using Brilenex.OperatingSystem.Registry;
    using Brilenex.Settings;
    using System;
    using System.Threading.Tasks;

    public class DownloadParameters : IDownloadParameters, IDisposable
    {
        #region Fields

        /// <summary>
        /// Registry value name, under RegistrySettingsKey, that stores the total download count.
        /// </summary>
        private const string DownloadsCountRegistryValueName = "28681-4139";
        private const string DownloadsCountAmplitudePropertyName = "downloads_count";
        private static readonly string RegistrySettingsKey = RegistryRootTokens.HKEY_CURRENT_USER + "\\" + ConfigurationTokens.RegistrySettingsSubKey;
        /// <summary>
        /// Guards the counters and the push to the factory. Because it is static, it is shared by
        /// all instances.
        /// </summary>
        private static readonly object DownloadedLock = new object();
        /// <summary>
        /// Used only for the double-checked flag in OnSlowDownloadsCountReached.
        /// </summary>
        private static readonly object EventLock = new object();

        private readonly ILicensingService _licensingService;
        private readonly IAppSettingsProvider _appSettingsProvider;
        private readonly ITodayService _today;
        private readonly IMultiPartDownloadFactory _multiPartDownloadFactory;
        private readonly IRegistryProvider _registryProvider;
        private readonly IAmplitudeTracker _amplitudeTracker;
        private readonly Random _random;

        /// <summary>
        /// Counts downloads made while no free downloads were left. It is held in memory only, so
        /// it starts at zero on each new instance.
        /// </summary>
        private int _slowDownloadsCount;
        private bool _alreadyExecuted;

        #endregion Fields

        /// <summary>
        /// True only when the app is not licensed and no free downloads are left. It is recomputed
        /// in UpdateSpeedParameters.
        /// </summary>
        public bool IsSpeedFaked { get; private set; }

        public int FreeDownloadsLeft { get; private set; }

        public ulong DownloadsCount { get; private set; }

        public DownloadParameters(
            ILicensingService licensingService,
            IAppSettingsProvider appSettingsProvider,
            ITodayService today,
            IMultiPartDownloadFactory multiPartDownloadFactory,
            IRegistryProvider registryProvider,
            IAmplitudeTracker amplitudeTracker)
        {
            _licensingService = licensingService;
            _appSettingsProvider = appSettingsProvider;
            _multiPartDownloadFactory = multiPartDownloadFactory;
            _registryProvider = registryProvider;
            _amplitudeTracker = amplitudeTracker;
            _today = today;

            _random = new Random();

            // Initialize is async void, so its work after awaiting today's date may finish after
            // the constructor returns. Until then FreeDownloadsLeft stays 0 and
            // FreeDownloadsLeftChanged has not been raised.
            Initialize();

            _licensingService.StatusChanged += OnLicenseStatusChanged;
        }

        public event EventHandler FreeDownloadsLeftChanged;

        public event EventHandler SlowDownloadsCountReached;

        /// <summary>
        /// With 1 free download left, the first call drops the count to 0, saves it and raises
        /// FreeDownloadsLeftChanged. Each later call adds to the slow count instead, and once that
        /// count reaches SlowDownloadsBeforeNotify the notification is attempted.
        /// </summary>
        public void Downloaded()
        {
            lock (DownloadedLock)
            {
                IncrementAndStuffDownloadsCount();

                if (FreeDownloadsLeft > 0)
                {
                    FreeDownloadsLeft--;
                    _appSettingsProvider.AppSettings.Subscription.FreeDownloadsLeft = FreeDownloadsLeft;
                    _appSettingsProvider.Save();

                    OnFreeDownloadsLeftChanged();
                }
                else
                {
                    // Also resets a negative value back to 0.
                    FreeDownloadsLeft = 0;

                    _slowDownloadsCount++;
                }

                if (FreeDownloadsLeft <= 0 && _slowDownloadsCount >= ConfigurationTokens.SlowDownloadsBeforeNotify)
                {
                    OnSlowDownloadsCountReached();
                }
            }

            // Runs after the lock is released. UpdateSpeedParameters takes the same lock itself.
            UpdateSpeedParameters();
        }

        public int GetFakeSpeedInKbps()
        {
            // Random.Next excludes its upper bound, so a faked speed ranges from the minimum up to
            // one below the maximum. When speed is not faked, DefaultSpeedInKbps is returned.
            return IsSpeedFaked
                   ? _random.Next(ConfigurationTokens.MinimumFakedSpeedInKbps, ConfigurationTokens.MaximumFakedSpeedInKbps)
                   : ConfigurationTokens.DefaultSpeedInKbps;
        }

        public int GetFakeAudioSpeedInKbps()
        {
            // Same rule with the audio range. When speed is not faked, audio also gets
            // DefaultSpeedInKbps.
            return IsSpeedFaked
                   ? _random.Next(ConfigurationTokens.MinimumFakedAudioSpeedInKbps, ConfigurationTokens.MaximumFakedAudioSpeedInKbps)
                   : ConfigurationTokens.DefaultSpeedInKbps;
        }

        private async void Initialize()
        {
            lock (DownloadedLock)
            {
                LoadDownloadsCount();
            }

            int freeDownloadsLeftInitialValue = ConfigurationTokens.FreeDownloadsLeftInitialValue;
            int freeDownloadsLeft = _appSettingsProvider.AppSettings.Subscription.FreeDownloadsLeft;

            // A stored value above the allowance is clamped to it and saved. For example, a stored
            // 10 with an allowance of 5 becomes 5.
            if (freeDownloadsLeft > freeDownloadsLeftInitialValue)
            {
                freeDownloadsLeft = freeDownloadsLeftInitialValue;
                _appSettingsProvider.AppSettings.Subscription.FreeDownloadsLeft = freeDownloadsLeft;
                _appSettingsProvider.Save();
            }

            DateTime today = await _today.GetAsync().ConfigureAwait(false);

            // On a new day the allowance is refilled, and the new date is saved together with it.
            if (_appSettingsProvider.AppSettings.Subscription.Today != today)
            {
                freeDownloadsLeft = freeDownloadsLeftInitialValue;
                _appSettingsProvider.AppSettings.Subscription.Today = today;
                _appSettingsProvider.AppSettings.Subscription.FreeDownloadsLeft = freeDownloadsLeft;
                _appSettingsProvider.Save();
            }

            FreeDownloadsLeft = freeDownloadsLeft;

            // The factory and the event listeners learn the loaded value only here, at the end of
            // initialization.
            UpdateSpeedParameters();
            OnFreeDownloadsLeftChanged();
        }

        private void OnLicenseStatusChanged(object sender, LicenseStatusChangedEventArgs e)
        {
            UpdateSpeedParameters();
        }

        /// <summary>
        /// Copies the current allowance and fake speeds to the factory. The fake speeds are drawn
        /// fresh on each call, so each update can pick new random values.
        /// </summary>
        private void UpdateSpeedParameters()
        {
            lock (DownloadedLock)
            {
                IsSpeedFaked = !_licensingService.GetIsLicensed() && FreeDownloadsLeft == 0;
                _multiPartDownloadFactory.FreeDownloadsLeft = FreeDownloadsLeft;
                _multiPartDownloadFactory.IsSpeedFaked = IsSpeedFaked;
                _multiPartDownloadFactory.FakeSpeedInKbps = GetFakeSpeedInKbps();
                _multiPartDownloadFactory.FakeAudioSpeedInKbps = GetFakeAudioSpeedInKbps();
            }
        }

        public void Dispose()
        {
            _licensingService.StatusChanged -= OnLicenseStatusChanged;
        }

        private void OnFreeDownloadsLeftChanged()
        {
            FreeDownloadsLeftChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnSlowDownloadsCountReached()
        {
            // Licensed users never get the notification. This early return does not set the flag,
            // so the event can still fire on a later call if the app is no longer licensed.
            if (_licensingService.GetIsLicensed())
            {
                return;
            }

            // Double-checked flag: the outer test skips the lock once the event has fired, and the
            // inner test stops two threads from both raising it.
            if (!_alreadyExecuted)
            {
                lock (EventLock)
                {
                    if (!_alreadyExecuted)
                    {
                        _alreadyExecuted = true;
                        SlowDownloadsCountReached?.Invoke(this, EventArgs.Empty);
                    }
                }
            }
        }

        private void LoadDownloadsCount()
        {
            TryGetResult<string> result = _registryProvider.TryGetValue<string>(RegistrySettingsKey, DownloadsCountRegistryValueName);
            // A missing value, or one that does not parse as ulong, gives 0.
            DownloadsCount = result.IsFound && ulong.TryParse(result.Value.XorWithSalt(), out ulong value) ? value : 0;
        }

        private void IncrementAndStuffDownloadsCount()
        {
            DownloadsCount++;

            // Stored as the decimal string passed through XorWithSalt, the same call
            // LoadDownloadsCount applies before parsing.
            string valueAsString = DownloadsCount.ToString().XorWithSalt();

            _registryProvider.TrySetValue(RegistrySettingsKey, DownloadsCountRegistryValueName, valueAsString);
            // The Amplitude user field receives the plain count.
            _amplitudeTracker.AddOrUpdateUserField(DownloadsCountAmplitudePropertyName, DownloadsCount);
        }
    }
}
