/*
 * Runs update checks on a timer and on demand, sending both through one lock so checks never
 * overlap. A failed check is reported silently and may raise an event asking the user to check
 * manually. A successful check records today's date as the last success and saves settings. A
 * critical update stops the timer and raises UpdateFound at once; a non-critical one raises it
 * only when the user's update mode allows.
 */
using System;
using System.Threading.Tasks;
using Brilenex.Apis.Responses;
using Brilenex.Common;
using Brilenex.Settings.Enums;
using Brilenex.Analytics.Models;
using Brilenex.Framework.Versions;
using Brilenex.Logic.ApplicationInfo;
using Brilenex.Logic.Exceptions;
using Brilenex.Logic.Exceptions.Models;
using Brilenex.Logic.Today;
using Brilenex.Logic.Updater.Builders;
using Brilenex.Logic.Updater.Exceptions;
using Brilenex.Logic.Updater.Models;
using Brilenex.Settings;
using Brilenex.Threading;

namespace Brilenex.Logic.Updater.Checkers
{
    public class UpdateCheckService : IUpdateCheckService
    {
        /// <summary>
        /// Lets the creator choose only the check interval; the other constructor arguments are
        /// left to the factory implementation.
        /// </summary>
        public interface IFactory
        {
            UpdateCheckService Create(TimeSpan checkInterval);
        }

        private readonly IUpdateChecker _updateChecker;
        private readonly IApplicationInfoProvider _applicationInfoProvider;
        private readonly IUpdateNeededChecker _updateNeededChecker;
        private readonly IExceptionHandler _exceptionHandler;
        private readonly ICommonSettings _commonSettings;
        private readonly IAppSettingsProvider _appSettingsProvider;
        private readonly ITodayService _todayService;
        private readonly AsyncLock _asyncLock;
        private readonly Framework.RepeatableExecutor _repeatableExecutor;

        public UpdateCheckService(TimeSpan checkInterval,
            IUpdateChecker updateChecker,
            IApplicationInfoProvider applicationInfoProvider,
            IUpdateNeededChecker updateNeededChecker,
            IExceptionHandler exceptionHandler,
            IAppSettingsProvider appSettingsProvider,
            ITodayService todayService)
        {
            _updateChecker = updateChecker;
            _applicationInfoProvider = applicationInfoProvider;
            _updateNeededChecker = updateNeededChecker;
            _exceptionHandler = exceptionHandler;
            _appSettingsProvider = appSettingsProvider;
            // Holds the settings section read at construction; the last-success date is written
            // here before the provider saves.
            _commonSettings = appSettingsProvider.AppSettings.Common;
            _todayService = todayService;
            _asyncLock = new AsyncLock();

            // The timer drives the same method as CheckAsync, so both paths share the lock and the
            // stored results.
            _repeatableExecutor = new Framework.RepeatableExecutor(CheckUpdateAvailableInternalAsync, checkInterval);
        }

        public bool IsCritical { get; private set; }

        public bool IsUpdateAvailable { get; private set; }

        public UpdateInfo UpdateInfo { get; private set; }

        public event EventHandler<UpdateEventArgs> UpdateFound;

        public event EventHandler TimeToManuallyUpdateCheck;

        public Task StartAutomaticCheckAsync()
        {
            return _repeatableExecutor.StartWithExecuteAsync();
        }

        public Task<bool> CheckAsync()
        {
            return CheckUpdateAvailableInternalAsync();
        }

        private async Task<bool> CheckUpdateAvailableInternalAsync()
        {
            // Serialises timer-driven and manual checks so that properties, settings and events
            // are changed by one check at a time.
            using (await _asyncLock.LockAsync().ConfigureAwait(false))
            {
                var updateInfoResult = await _updateChecker.TryGetUpdateInfoAsync().ConfigureAwait(false);

                if (updateInfoResult.IsFaulted)
                {
                    _exceptionHandler.HandleException(updateInfoResult.Exception, ExceptionType.Network, true,
                        NotificationMode.Suppress, TrackingMode.Enabled);

                    // Only failed checks look at the age of the last success, so the manual-check
                    // prompt follows a run of failures.
                    await CheckUpdateTimeAsync().ConfigureAwait(false);

                    return false;
                }

                // Reached on any successful response, including one with no changes, so an empty
                // list still counts as a successful check.
                await SetLastUpdateCheckIfLessThenCurrentAsync().ConfigureAwait(false);

                UpdateInfo = updateInfoResult.Value;

                // Null means the server listed no changes; IsCritical and IsUpdateAvailable keep
                // the values from the previous check.
                if (UpdateInfo == null)
                {
                    return false;
                }

                var currentVersion = _applicationInfoProvider.GetVersionInfo();

                // Criticality ignores the user's update mode, so even DontUpdate gets critical
                // updates.
                IsCritical = _updateNeededChecker.CheckIsCritical(currentVersion, UpdateInfo);

                if (IsCritical)
                {
                    // A critical update ends periodic checking, and nothing here restarts it.
                    _repeatableExecutor.Stop();

                    IsUpdateAvailable = true;

                    OnUpdateFound(true);

                    return true;
                }

                IsUpdateAvailable =
                    _updateNeededChecker.CheckIsUpdateNeeded(currentVersion, UpdateInfo, _commonSettings.UpdateMode);

                if (!IsUpdateAvailable)
                {
                    return false;
                }

                OnUpdateFound(false);

                return true;
            }
        }

        private async Task CheckUpdateTimeAsync()
        {
            var currentDate = await _todayService.GetAsync().ConfigureAwait(false);

            // Days counts whole elapsed days. A last success on the 1st and today on the 10th
            // gives 9, and the event fires only if the configured threshold is below 9.
            if (currentDate.Subtract(_commonSettings.LastSuccessUpdateCheck).Days >
                ConfigurationTokens.ManuallyUpdateDialogAfterSuccessInDays)
            {
                OnTimeToManuallyUpdateCheck();
            }
        }

        private async Task SetLastUpdateCheckIfLessThenCurrentAsync()
        {
            var currentDate = await _todayService.GetAsync().ConfigureAwait(false);

            // Only moves the stored date forward, so a source reporting an earlier date never
            // rewinds it, and nothing is saved when the date is unchanged.
            if (_commonSettings.LastSuccessUpdateCheck >= currentDate)
            {
                return;
            }

            _commonSettings.LastSuccessUpdateCheck = currentDate;
            _appSettingsProvider.Save();
        }

        protected virtual void OnUpdateFound(bool isCritical)
        {
            // Handlers run synchronously inside the check's lock, on whatever thread the awaits
            // resumed on.
            UpdateFound?.Invoke(this, new UpdateEventArgs(isCritical));
        }

        protected virtual void OnTimeToManuallyUpdateCheck()
        {
            TimeToManuallyUpdateCheck?.Invoke(this, EventArgs.Empty);
        }
    }
}
