/*
 * Caches, persists and serves hypothesis check results keyed by growth id. The constructor first
 * loads results saved as ab_test_*.json files in the app data folder, deleting files whose id the
 * tokens checker no longer contains. It then starts an unawaited background pass that marks a
 * cached enabled result inactive once the server reports the hypothesis inactive. GetCheckResult
 * answers from the result cache first; otherwise it builds a checker, runs it, and caches and
 * saves its outcome. Failures along this path yield an inactive result rather than an exception.
 * Both dictionaries are shared between callers and the background pass.
 */
using Brilenex.Apis.Responses;
using Brilenex.Growth.Analytics;
using Brilenex.Growth.Checkers;
using Brilenex.Growth.Hypotheses.Abstract;
using Brilenex.Growth.Settings;
using Brilenex.OperatingSystem.IO;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Brilenex.Framework;
using Brilenex.Framework.Collections;

namespace Brilenex.Growth
{
    public class GrowthProvider : IGrowthProvider
    {
        private readonly IGrowthSettingsProvider _growthSettingsProvider;
        private readonly IDirectoryProvider _directoryProvider;
        private readonly IHypothesisCheckerBuilder _hypothesisCheckerBuilder;
        private readonly IGrowthAnalytics _growthAnalytics;
        private readonly IGrowthStateChecker _growthStateChecker;
        private readonly IFileProvider _fileProvider;
        private readonly IGrowthTokensChecker _configurationTokensChecker;
        /// <summary>
        /// Once an id is here, GetCheckResult returns this value without rechecking, including an
        /// Inactive one; only the background pass replaces entries.
        /// </summary>
        private readonly ConcurrentDictionary<string, HypothesisCheckResult> _checkResultsCache;
        /// <summary>
        /// Only non-null checkers are stored, so an id the builder does not know is looked up again
        /// on every uncached call.
        /// </summary>
        private readonly ConcurrentDictionary<string, IHypothesisChecker> _hypothesisCheckersCache;

        public GrowthProvider(
            IGrowthSettingsProvider growthSettingsProvider,
            IDirectoryProvider directoryProvider,
            IHypothesisCheckerBuilder hypothesisCheckerBuilder,
            IGrowthAnalytics growthAnalytics,
            IGrowthStateChecker growthStateChecker,
            IFileProvider fileProvider,
            IGrowthTokensChecker configurationTokensChecker)
        {
            _growthSettingsProvider = growthSettingsProvider;
            _directoryProvider = directoryProvider;
            _hypothesisCheckerBuilder = hypothesisCheckerBuilder;
            _growthAnalytics = growthAnalytics;
            _growthStateChecker = growthStateChecker;
            _fileProvider = fileProvider;
            _configurationTokensChecker = configurationTokensChecker;
            _checkResultsCache = new ConcurrentDictionary<string, HypothesisCheckResult>();
            _hypothesisCheckersCache = new ConcurrentDictionary<string, IHypothesisChecker>();
            
            // Loading must come first because the background pass enumerates the results cache as
            // it stands; the constructor returns without waiting for that pass.
            LoadGrowthSettings();
            Task.Run(TryCheckHypothesis);
        }

        /// <summary>
        /// Only results that are both enabled and active are rechecked, so A-group results stay as
        /// loaded; an exception for one id skips just that id.
        /// </summary>
        private async Task TryCheckHypothesis()
        {
            foreach (var hypothesis in _checkResultsCache)
            {
                if (hypothesis.Value.IsEnabled == false || hypothesis.Value.IsActive == false)
                {
                    continue;
                }

                // Each rechecked hypothesis costs at least one second, so three rechecks take at
                // least three seconds.
                await Task.Delay(1000).ConfigureAwait(false);
                try
                {
                    var growthStateAndParameter = await _growthStateChecker.GetStateAndParametersAsync(hypothesis.Key).ConfigureAwait(false);
                    // A faulted lookup or a still-live hypothesis keeps its result; the
                    // hypotheses after it are still rechecked.
                    if (growthStateAndParameter.IsFaulted || growthStateAndParameter.Value.IsActive)
                    {
                        continue;
                    }

                    var result = HypothesisCheckResult.Inactive();
                    _checkResultsCache[hypothesis.Key] = result;
                    // Saving makes the inactive result survive the next load.
                    _growthSettingsProvider.Save(hypothesis.Key, result);
                }
                catch
                {
                    // ignore
                }
            }
        }

        public TryResult<HypothesisCheckResult> GetCheckResult(string growthId)
        {
            if (_checkResultsCache.ContainsKey(growthId))
            {
                return new TryResult<HypothesisCheckResult>(_checkResultsCache[growthId]);
            }

            // An id the tokens checker lacks gets Inactive without being cached, so it is
            // evaluated again on the next call.
            if (_configurationTokensChecker.Contains(growthId) == false)
            {
                return new TryResult<HypothesisCheckResult>(HypothesisCheckResult.Inactive());
            }

            if (_hypothesisCheckersCache.ContainsKey(growthId) == false)
            {
                var hypothesisChecker = _hypothesisCheckerBuilder.GetHypothesisChecker(growthId);
                // A null checker is not cached, and TryCheckHypothesis then returns Inactive for
                // this id.
                if (hypothesisChecker != null)
                {
                    _hypothesisCheckersCache[growthId] = hypothesisChecker;
                }
            }

            return TryCheckHypothesis(growthId);
        }

        /// <summary>
        /// Runs the cached checker and stores its outcome in memory and on disk; any exception from
        /// the check or the save returns Inactive instead.
        /// </summary>
        private TryResult<HypothesisCheckResult> TryCheckHypothesis(string growthId)
        {
            if (_hypothesisCheckersCache.ContainsKey(growthId) == false)
            {
                return new TryResult<HypothesisCheckResult>(HypothesisCheckResult.Inactive());
            }

            try
            {
                var result = _hypothesisCheckersCache[growthId].Check();
                _checkResultsCache[growthId] = result;
                _growthSettingsProvider.Save(growthId, result);
                return new TryResult<HypothesisCheckResult>(result);
            }
            catch
            {
                return new TryResult<HypothesisCheckResult>(HypothesisCheckResult.Inactive());
            }
        }

        /// <summary>
        /// Restores saved results and re-registers each stored group with analytics, so the user's
        /// group is reported again after a restart.
        /// </summary>
        private void LoadGrowthSettings()
        {
            var growthIds = GetSavedGrowthIds();
            if (growthIds == null)
            {
                return;
            }
            
            foreach (var growthId in growthIds)
            {
                if (_configurationTokensChecker.Contains(growthId) == false)
                {
                    // The file is deleted from the same folder GetSavedGrowthIds scanned, so stale
                    // ids are not loaded again.
                    var growthIdPath = Path.Combine(_directoryProvider.GetAppDataFolder(), growthId + ".json");
                    ActionHelper.SafeCall(() => _fileProvider.FileDelete(growthIdPath));
                    continue;
                }

                // A read failure for one id is swallowed and leaves that id out of the cache, so
                // it is checked afresh on demand.
                ActionHelper.SafeCall(() =>
                {
                    _checkResultsCache[growthId] = _growthSettingsProvider.GetSettings<HypothesisCheckResult>(growthId);
                    
                    // A stored Inactive result has a null Group, so nothing is sent for it.
                    if (_checkResultsCache[growthId].Group.IsNullOrWhiteSpace() == false)
                    {
                        _growthAnalytics.AddOrUpdateAmplitudeTestFields(growthId, _checkResultsCache[growthId].Group);
                    }
                });
            }
        }

        private IReadOnlyCollection<string> GetSavedGrowthIds()
        {
            try
            {
                var appDataFolder = _directoryProvider.GetAppDataFolder();
                // The id is the file name without its extension, for example "ab_test_1.json"
                // gives "ab_test_1".
                return _directoryProvider.GetFiles(appDataFolder, "ab_test_*.json").SelectArray(Path.GetFileNameWithoutExtension);
            }
            catch
            {
                // ignore
            }

            // Null, not an empty set, signals the failure; LoadGrowthSettings then loads nothing.
            return null;
        }
    }
}
