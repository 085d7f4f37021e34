/*
 * Keeps the downloader executables current by repeatedly comparing each configuration's latest
 * GitHub release with the installed file version. Each tick walks the configurations and starts
 * one background check per type. A check downloads a newer matching release asset to a .tmp
 * staging path. A second step then replaces the live executable when the staged version is higher.
 * A per-type flag stops checks of one type from overlapping, and a single async lock serialises
 * release queries, downloads and file swaps across all types; missing or unreadable versions count
 * as 0.0.0.0.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Linq;
using System.Threading.Tasks;
using Brilenex.Apis.Responses;
using Brilenex.Framework;
using Brilenex.Framework.Tasks;
using Brilenex.Framework.Versions;
using Brilenex.OperatingSystem.Info;
using Brilenex.OperatingSystem.IO;
using Brilenex.Ytdl.Model;
using Brilenex.Threading;

namespace Brilenex.Ytdl.YtdlUpdater
{
    public class YtdlUpdateService : IYtdlUpdateService
    {
        /// <summary>
        /// Gap between starting the checks of consecutive configurations, so their release queries
        /// are spaced apart.
        /// </summary>
        private static readonly TimeSpan DelayBetweenYtdlConfigurationCheck = TimeSpan.FromSeconds(1);

        /// <summary>
        /// Takes the first run of three or four dot-separated numbers in a tag or release name,
        /// e.g. "v1.2.3" gives "1.2.3" and "2021.12.17" gives itself; the Version group holds the
        /// match.
        /// </summary>
        private static readonly Regex VersionRegex =
            new Regex("(?<Version>\\d+\\.\\d+\\.\\d+(\\.\\d+)?)");

        private readonly IYtdlUpdateChecker _ytdlUpdateChecker;
        private readonly IVersionInfoBuilder _versionInfoBuilder;
        private readonly IYtdlBinariesProvider _ytdlBinariesProvider;
        private readonly IFileProvider _fileProvider;
        private readonly IFileVersionInfoProvider _fileVersionInfoProvider;
        private readonly IWebClientProvider _webClientProvider;
        private readonly IYtdlConfigurationProvider _ytdlConfigurationProvider;
        private readonly RepeatableExecutor _repeatableExecutor;
        /// <summary>
        /// One lock shared by every configuration, so release checks, downloads and file
        /// replacement for different YtdlTypes never run at the same time.
        /// </summary>
        private readonly AsyncLock _asyncLock;
        /// <summary>
        /// Marks a YtdlType whose check is running, so a tick arriving while the previous check for
        /// that type is still busy skips it instead of overlapping.
        /// </summary>
        private readonly ConcurrentDictionary<YtdlType, bool> _updateInProcess = new ConcurrentDictionary<YtdlType, bool>();

        public YtdlUpdateService(TimeSpan checkInterval, IYtdlUpdateChecker ytdlUpdateChecker,
            IVersionInfoBuilder versionInfoBuilder, IYtdlBinariesProvider ytdlBinariesProvider,
            IFileProvider fileProvider, IFileVersionInfoProvider fileVersionInfoProvider,
            IWebClientProvider webClientProvider, IYtdlConfigurationProvider ytdlConfigurationProvider)
        {
            _ytdlUpdateChecker = ytdlUpdateChecker;
            _versionInfoBuilder = versionInfoBuilder;
            _ytdlBinariesProvider = ytdlBinariesProvider;
            _fileProvider = fileProvider;
            _fileVersionInfoProvider = fileVersionInfoProvider;
            _webClientProvider = webClientProvider;
            _ytdlConfigurationProvider = ytdlConfigurationProvider;
            _asyncLock = new AsyncLock();

            // CheckAndUpdateAsync is the work the executor repeats every checkInterval.
            _repeatableExecutor = new RepeatableExecutor(CheckAndUpdateAsync, checkInterval);
        }

        public Task StartAutomaticCheckAsync()
        {
            return _repeatableExecutor.StartWithExecuteAsync();
        }

        private async Task CheckAndUpdateAsync()
        {
            var ytdlConfigurations = _ytdlConfigurationProvider.GetConfigurations();
            foreach (var ytdlConfiguration in ytdlConfigurations)
            {
                // Not awaited, so a slow download for one type doesn't hold up starting the next;
                // the task is handed to RunAndForgetSafeAsync instead.
                CheckConfigurationAndDownloadAsync(ytdlConfiguration)
                    .RunAndForgetSafeAsync();

                await Task.Delay(DelayBetweenYtdlConfigurationCheck)
                    .ConfigureAwait(false);
            }
        }

        private async Task CheckConfigurationAndDownloadAsync(YtdlConfiguration configuration)
        {
            // TryAdd fails when the type is already being handled, so a second caller returns at
            // once; the finally below removes the mark even when a step throws.
            if (!_updateInProcess.TryAdd(configuration.YtdlType, true))
            {
                return;
            }

            try
            {
                var isNeedToUpdateYtdl = await CheckAndDownloadInternalAsync(configuration)
                    .ConfigureAwait(false);
                if (isNeedToUpdateYtdl)
                {
                    await UpdateYtdlAsync(configuration)
                        .ConfigureAwait(false);
                }
            }
            finally
            {
                _updateInProcess.TryRemove(configuration.YtdlType, out _);
            }
        }

        /// <summary>
        /// Swaps the staged file in. This runs after the check has released the lock and then takes
        /// it again, so the two locked sections never nest.
        /// </summary>
        private async Task UpdateYtdlAsync(YtdlConfiguration configuration)
        {
            using (await _asyncLock.LockAsync().ConfigureAwait(false))
            {
                var tempYtdlFullPath = _ytdlBinariesProvider.GetFullTempPath(configuration.YtdlType);
                var actualYtdlFullPath = _ytdlBinariesProvider.GetFullPath(configuration.YtdlType);

                if (tempYtdlFullPath.IsNullOrWhiteSpace() || !_fileProvider.FileExists(tempYtdlFullPath))
                {
                    return;
                }

                var actualVersionInfo = GetYtDlVersionInfo(configuration.YtdlType);
                var tempVersionInfo = GetYtDlVersionInfo(configuration.YtdlType, true);

                if (tempVersionInfo.GreaterThanWithRevision(actualVersionInfo))
                {
                    // Deletion is retried every 200 ms for as long as the live file still exists,
                    // so the move below never targets an existing file.
                    while (_fileProvider.FileExists(actualYtdlFullPath))
                    {
                        await Task.Delay(200).ConfigureAwait(false);
                        FileExtensions.RemoveFileSafe(actualYtdlFullPath);
                    }

                    // A failing move is swallowed by SafeCall, and the staged file stays where it
                    // is for the next tick.
                    ActionHelper.SafeCall(() => { _fileProvider.FileMove(tempYtdlFullPath, actualYtdlFullPath); });
                }
            }
        }

        /// <summary>
        /// Returns true when a staged file is ready for UpdateYtdlAsync, either already present and
        /// matching the release or just downloaded; every other outcome returns false.
        /// </summary>
        private async Task<bool> CheckAndDownloadInternalAsync(YtdlConfiguration configuration)
        {
            var tempYtdlFullPath = _ytdlBinariesProvider.GetFullTempPath(configuration.YtdlType);
            if (tempYtdlFullPath.IsNullOrWhiteSpace())
            {
                return false;
            }

            using (await _asyncLock.LockAsync().ConfigureAwait(false))
            {
                var result = await _ytdlUpdateChecker
                    .TryGetUpdateInfoAsync(configuration.RepositoryOwner, configuration.RepositoryName)
                    .ConfigureAwait(false);

                // A failed release query ends this check; the next tick tries again.
                if (result.IsFaulted)
                {
                    return false;
                }

                // The asset must have the configured executable name, ignoring case, and a content
                // type matching the configured one or any entry in AssetExeContentTypes.
                var ytdlAsset = result.Value.Assets.FirstOrDefault(w =>
                    w.Name.IsEqualsIgnoreCase(configuration.YtdlExecName) && (w.ContentType.IsMatchingIgnoreCase(configuration.YtdlAssetExeContentType) || ConfigurationTokens.AssetExeContentTypes.Any(x => x.IsMatchingIgnoreCase(w.ContentType))));

                if (ytdlAsset == null)
                {
                    return false;
                }

                var ytdlApiVersionInfo = GetResponseVersionInfo(result.Value);
                var ytdlActualVersionInfo = GetYtDlVersionInfo(configuration.YtdlType);
                if (ytdlActualVersionInfo.GreaterThanOrEqualWithRevision(ytdlApiVersionInfo))
                {
                    return false;
                }

                // A staged file with the asset's exact size and the release's version is reused
                // without another download; one of the right size but another version is deleted.
                if (_fileProvider.FileExists(tempYtdlFullPath) &&
                    ytdlAsset.Size == new FileInfo(tempYtdlFullPath).Length)
                {
                    var tempYtdlVersionInfo = GetYtDlVersionInfo(configuration.YtdlType, true);
                    if (tempYtdlVersionInfo.EqualWithRevision(ytdlApiVersionInfo))
                    {
                        return true;
                    }

                    FileExtensions.RemoveFileSafe(tempYtdlFullPath);
                }
                else
                {
                    // The staged file has the wrong size or is absent, so any partial or stale one
                    // is removed before downloading.
                    FileExtensions.RemoveFileSafe(tempYtdlFullPath);
                }

                if (ytdlAsset.BrowserDownloadUrl.IsNullOrWhiteSpace())
                {
                    return false;
                }

                try
                {
                    var tempYtdlFullDir = Path.GetDirectoryName(tempYtdlFullPath);
                    // Makes sure the folder exists before the download writes into it.
                    FileExtensions.CreateDirectoryIfMissing(tempYtdlFullDir);
                    await _webClientProvider.DownloadFileTaskAsync(ytdlAsset.BrowserDownloadUrl, tempYtdlFullPath)
                        .ConfigureAwait(false);
                }
#pragma warning disable CA1031 // Do not catch general exception types
                catch
#pragma warning restore CA1031 // Do not catch general exception types
                {
                    // A failed download leaves no partial staging file behind.
                    FileExtensions.RemoveFileSafe(tempYtdlFullPath);
                    return false;
                }

                return true;
            }
        }

        private VersionInfo GetResponseVersionInfo(GitHubLatestReleaseResponse latestReleaseResponse)
        {
            // The tag name is tried first; the release name is used only when the tag is blank or
            // holds no version.
            if (!latestReleaseResponse.TagName.IsNullOrWhiteSpace())
            {
                var match = VersionRegex.Match(latestReleaseResponse.TagName);
                if (match.Success)
                {
                    return _versionInfoBuilder.Build(match.Groups["Version"].Value);
                }
            }

            if (!latestReleaseResponse.Name.IsNullOrWhiteSpace())
            {
                var match = VersionRegex.Match(latestReleaseResponse.Name);
                if (match.Success)
                {
                    return _versionInfoBuilder.Build(match.Groups["Version"].Value);
                }
            }

            return new VersionInfo(0, 0, 0, 0);
        }

        private VersionInfo GetYtDlVersionInfo(YtdlType ytdlType, bool isTemp = false)
        {
            try
            {
                var configuration = _ytdlConfigurationProvider
                    .GetConfigurations()
                    .FirstOrDefault(w => w.YtdlType == ytdlType);
                
                if (configuration == null)
                {
                    return new VersionInfo(0, 0, 0, 0);
                }
                
                var ytdlExecPath = isTemp
                    ? _ytdlBinariesProvider.GetFullTempPath(configuration.YtdlType)
                    : _ytdlBinariesProvider.GetFullPath(configuration.YtdlType);

                if (ytdlExecPath.IsNullOrWhiteSpace() || !_fileProvider.FileExists(ytdlExecPath))
                {
                    return new VersionInfo(0, 0, 0, 0);
                }

                return _versionInfoBuilder.Build(_fileVersionInfoProvider.GetFileVersion(ytdlExecPath));
            }
#pragma warning disable CA1031 // Do not catch general exception types
            catch
#pragma warning restore CA1031 // Do not catch general exception types
            {
                return new VersionInfo(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Lets callers create a service by choosing only the check interval.
        /// </summary>
        public interface IFactory
        {
            YtdlUpdateService Create(TimeSpan checkInterval);
        }
    }
}
