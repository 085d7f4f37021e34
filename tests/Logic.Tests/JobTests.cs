using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Analytics.Models;
using Brilenex.Apis;
using Brilenex.Apis.Responses;
using Brilenex.Framework;
using Brilenex.Framework.Versions;
using Brilenex.Logic.Analytics;
using Brilenex.Logic.Executor;
using Brilenex.Logic.Info;
using Brilenex.Logic.License;
using Brilenex.Logic.Localization;
using Brilenex.Logic.Network;
using Brilenex.Logic.Parsers;
using Brilenex.Logic.Raffle;
using Brilenex.Logic.RegistrySettingsProvider;
using Brilenex.Logic.Today;
using Brilenex.Logic.Updater.Builders;
using Brilenex.Logic.Updater.Checkers;
using Brilenex.OperatingSystem.Info;
using Brilenex.OperatingSystem.IO;
using Brilenex.Settings.Enums;
using StandIn;
using TestSupport;
using Xunit;

namespace Logic.Tests
{
    public class JobTests
    {
        /// <summary>
        /// AutoUpdate reports any newer version; OnlyCritical and DontUpdate report one only when
        /// it is critical.
        /// </summary>
        [Theory]
        [InlineData(UpdateModeEnum.AutoUpdate, false, true)]
        [InlineData(UpdateModeEnum.OnlyCritical, false, false)]
        [InlineData(UpdateModeEnum.DontUpdate, false, false)]
        [InlineData(UpdateModeEnum.DontUpdate, true, true)]
        public async Task UpdateCheckFollowsTheUpdateMode(UpdateModeEnum mode, bool critical, bool expected)
        {
            var www = Temp.Folder();
            // routes.json tells StandInServer which file answers /update/check.
            File.WriteAllText(Path.Combine(www, "routes.json"), "{\"/update/check\": \"update.json\"}");
            // The served "a<br>b" is expected back as "a\nb" in UpdateInfo.Info.
            File.WriteAllText(Path.Combine(www, "update.json"), "{\"changes\":[{\"isCritical\":" + critical.ToString().ToLowerInvariant() +
                ",\"version\":\"2.1.0.0\",\"versionNumber\":210,\"info\":\"a<br>b\",\"downloadLinks\":[\"http://127.0.0.1/setup.exe\"]}]}");
            using (var server = new StandInServer(www))
            {
                var (service, settings, exceptions) = UpdateService(server.BaseUrl);
                settings.AppSettings.Common.UpdateMode = mode;
                bool? found = null;
                service.UpdateFound += (s, e) => found = e.IsCritical;

                var available = await service.CheckAsync();

                // found stays null when nothing is reported, because UpdateFound is not raised.
                Assert.Equal((expected, expected ? critical : (bool?)null), (available, found));
                Assert.Equal(("2.1.0.0", "a\nb"), (service.UpdateInfo.LatestVersion.ToString(), service.UpdateInfo.Info));
                // The check date moves to Today even when no update is reported.
                Assert.Equal(new Today().Date, settings.AppSettings.Common.LastSuccessUpdateCheck);
                Assert.Contains("currentVersion=2.0.0.0", server.Requests.Single().Query);
                Assert.Empty(exceptions.Handled);
            }
        }

        [Fact]
        public async Task FailedUpdateCheckIsTrackedAndAsksForAManualCheck()
        {
            // The folder is empty, so /update/check fails and the failure is handled as a network
            // exception.
            using (var server = new StandInServer(Temp.Folder()))
            {
                var (service, _, exceptions) = UpdateService(server.BaseUrl);
                var manual = false;
                service.TimeToManuallyUpdateCheck += (s, e) => manual = true;

                Assert.False(await service.CheckAsync());
                Assert.Equal((ExceptionType.Network, true), (exceptions.Handled.Single().Item2, manual));
            }
        }

        private static (UpdateCheckService, Settings, Exceptions) UpdateService(string baseUrl)
        {
            var api = new BrilenexApiClient(new HttpClient(), "2.0.0.0", baseUrl, 5).UpdateApi;
            var settings = new Settings();
            // Far enough before Today that the one-hour interval has passed and the check runs.
            settings.AppSettings.Common.LastSuccessUpdateCheck = new DateTime(2024, 4, 1);
            var exceptions = new Exceptions();
            var service = new UpdateCheckService(TimeSpan.FromHours(1),
                new UpdateChecker(new UpdateInfoBuilder(new VersionInfoBuilder()), api, new AppInfo()),
                new AppInfo(), new UpdateNeededChecker(), exceptions, settings, new Today());
            return (service, settings, exceptions);
        }

        [Fact]
        public async Task FirstRunDateIsStoredOnceAsTicks()
        {
            var registry = new MemoryRegistry();

            var first = await new RegistrySettingsProvider(new Today(), registry).GetFirstRunDateAsync();
            // A later date is ignored once a first-run date is stored.
            var later = await new RegistrySettingsProvider(new Today { Date = new DateTime(2025, 1, 1) }, registry).GetFirstRunDateAsync();

            Assert.Equal((new Today().Date, new Today().Date), (first, later));
            // Stored as long ticks under the value name FirstRun.
            Assert.Equal(new Today().Date.Ticks, registry.Values.Single(v => v.Key.EndsWith("|FirstRun")).Value);
        }

        /// <summary>
        /// Separators " - " and ": " split the title; "{Live}", "*remastered*" and "(Official)" are
        /// dropped. With no separator the result is false and both parts are empty.
        /// </summary>
        [Theory]
        [InlineData("Swift Fox - Night Drive", true, "Swift Fox", "Night Drive")]
        [InlineData("Left Side: Tides {Live} *remastered*", true, "Left Side", "Tides")]
        [InlineData("Daft Pilot - Song (Official)", true, "Daft Pilot", "Song")]
        [InlineData("Only a title", false, "", "")]
        public void ArtistParserSplitsArtistAndSong(string title, bool parsed, string artist, string song)
        {
            var result = new ArtistParser().TryParseArtistSong(title, out var foundArtist, out var foundSong);

            Assert.Equal((parsed, artist, song), (result, foundArtist, foundSong));
        }

        /// <summary>
        /// The q parameter is URL-decoded: "%2B" gives "+", "+" gives a space, "%26" gives "&amp;".
        /// Hosts that are not search engines give an empty string.
        /// </summary>
        [Theory]
        [InlineData("https://www.google.com/search?q=c%2B%2B+tutorial&hl=en", "c++ tutorial")]
        [InlineData("https://www.bing.com/search?q=tom+%26+jerry", "tom & jerry")]
        [InlineData("https://example.com/search?q=cats", "")]
        public void SearchQueryIsReadFromSearchEngineLinks(string url, string expected)
        {
            Assert.Equal(expected, new SearchEngineQueryParser().GetSearchQuery(url));
        }

        /// <summary>
        /// Five hyphen-joined groups of 8 letters or digits are found inside text; four groups are
        /// not a key.
        /// </summary>
        [Theory]
        [InlineData("Key: AbCd1234-EFGH5678-ijkl9012-MNOP3456-qrst7890.", "AbCd1234-EFGH5678-ijkl9012-MNOP3456-qrst7890")]
        [InlineData("AbCd1234-EFGH5678-ijkl9012-MNOP3456", null)]
        [InlineData(" ", null)]
        public void LicenseKeyFormat(string text, string key)
        {
            var result = new LicenseParser().TryParse(text);

            Assert.Equal((key != null, key), (result.IsFound, result.IsFound ? result.Value : null));
        }

        /// <summary>
        /// Fewer downloader programs present means more space is needed: 20 MB is enough with 2 but
        /// not with 1, and 40 MB is enough with none.
        /// </summary>
        [Theory]
        [InlineData(20, 2, true)]
        [InlineData(20, 1, false)]
        [InlineData(5, 2, false)]
        [InlineData(40, 0, true)]
        public void FreeSpaceNeedsMoreWithoutTheDownloaderPrograms(int freeMegabytes, int programs, bool enough)
        {
            // The ulong cast comes before the multiply; for example 20 MB = 20 * 1048576 =
            // 20971520 bytes.
            var checker = new FreeSpaceChecker(new Disk((ulong)freeMegabytes * 1024 * 1024), new AppFolder(programs));

            Assert.Equal(enough, checker.IsFreeSpaceEnoughForApp());
        }

        [Fact]
        public void RaffleOpensTheRoulettePageWithTheClientId()
        {
            var processes = new Processes();
            var raffle = new RaffleProvider(new MemoryRegistry(), new ClientId(), new ShellExecutor(processes, new Exceptions()), null, new Unlicensed());

            raffle.OpenRaffleUrl();

            Assert.Equal(Brilenex.Common.ConfigurationTokens.BaseUrl + "roulette?deviceGuid=" + new ClientId().GetClientId(), processes.Started.Single().FileName);
        }

        [Fact]
        public async Task FileDownloaderFetchesAFileAndItsSize()
        {
            var dir = Temp.Folder();
            // 5000 bytes cycling through 0 to 255.
            File.WriteAllBytes(Path.Combine(dir, "f.bin"), Enumerable.Range(0, 5000).Select(i => (byte)i).ToArray());
            using (var server = new StandInServer(dir))
            {
                var downloader = new FileDownloader();
                // The "sub" folder does not exist yet, so the downloader must create it.
                var target = Path.Combine(dir, "sub", "copy.bin");

                var done = await downloader.TryDownloadFileAsync(server.BaseUrl + "f.bin", target);
                var missing = await downloader.TryDownloadFileAsync(server.BaseUrl + "none.bin", Path.Combine(dir, "sub", "none.bin"));

                Assert.False(done.IsFaulted, done.Exception?.ToString());
                Assert.Equal(File.ReadAllBytes(Path.Combine(dir, "f.bin")), File.ReadAllBytes(target));
                Assert.True(missing.IsFaulted);
                // A missing file reports its size as -1.
                Assert.Equal((5000L, -1L), (await downloader.GetFileSizeAsync(server.BaseUrl + "f.bin"), await downloader.GetFileSizeAsync(server.BaseUrl + "none.bin")));
            }
        }

        [Fact]
        public void CurrentUICultureIsTheThreadsUICulture()
        {
            var old = CultureInfo.CurrentUICulture;
            CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal("de-DE", new CurrentUICultureProvider().Get().Name);
            }
            finally
            {
                // Restored in finally, so a failing assert does not leave de-DE on the thread for
                // later tests.
                CultureInfo.CurrentUICulture = old;
            }
        }
    }

    /// <summary>
    /// Runs alone: the date services are asked from another time zone (TZ is process-wide) and world time is
    /// reached through http_proxy.
    /// </summary>
    [Collection("https_proxy")]
    public class TodayTests
    {
        [Fact]
        public async Task TodayIsTheUtcDateFromTheBackendElseWorldTimeElseTheLocalClock()
        {
            var www = Temp.Folder();
            Directory.CreateDirectory(Path.Combine(www, "time"));
            File.WriteAllText(Path.Combine(www, "routes.json"), "{\"/time/getUtc\": {\"file\": \"time/getUtc\", \"contentType\": \"application/json\"}}");
            // 23:30 UTC on 1 March is already 2 March in Tokyo, so getting 1 March shows the UTC
            // date is used.
            File.WriteAllText(Path.Combine(www, "time", "getUtc"), "{\"time\":\"2024-03-01T23:30:00+00:00\"}");
            Directory.CreateDirectory(Path.Combine(www, "worldtimeapi.org", "api", "timezone", "Etc"));
            // Served from a folder named after the host, reached through HttpsProxy.
            File.WriteAllText(Path.Combine(www, "worldtimeapi.org", "api", "timezone", "Etc", "UTC"), "{\"utc_datetime\":\"2024-04-10T23:30:00+00:00\"}");
            var oldZone = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
            // TimeZoneInfo caches the local zone, so the cache is cleared for the new TZ to apply.
            TimeZoneInfo.ClearCachedData();
            try
            {
                using (var server = new StandInServer(www))
                using (new HttpsProxy(server))
                {
                    var clock = new Clock();
                    var backend = new TodayService(clock, new BrilenexApiClient(new HttpClient(), "1", server.BaseUrl, 5).DateTimeApi, new NoWorldTime());
                    // Nothing is routed under "none/", so the backend fails and world time is used
                    // instead.
                    var worldTime = new TodayService(clock, new BrilenexApiClient(new HttpClient(), "1", server.BaseUrl + "none/", 5).DateTimeApi, new WorldTimeApi());
                    var offline = new TodayService(clock, new BrilenexApiClient(new HttpClient(), "1", server.BaseUrl + "none/", 5).DateTimeApi, new NoWorldTime());

                    Assert.Equal(new DateTime(2024, 3, 1), await backend.GetAsync());
                    Assert.Equal(new DateTime(2024, 4, 10), await worldTime.GetAsync());
                    // With both sources failing, the clock's UTC date, 2024-05-06, is used.
                    Assert.Equal(clock.UtcNow.Date, await offline.GetAsync());
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", oldZone);
                // Cleared again so later tests see the restored zone.
                TimeZoneInfo.ClearCachedData();
            }
        }
    }

    internal sealed class NoWorldTime : IWorldTimeApi
    {
        /// <summary>
        /// Always fails, so a TodayService built with it has no world-time fallback.
        /// </summary>
        public Task<TryResult<WorldTimeApiResponse>> TryGetUtcTimeAsync(CancellationToken cancellationToken = default) =>
            Task.FromResult(new TryResult<WorldTimeApiResponse>(new InvalidOperationException("offline")));
    }

    internal sealed class Disk : IDiskFreeSpaceProvider
    {
        private readonly ulong _free;
        public Disk(ulong free) => _free = free;

        /// <summary>
        /// Always succeeds with the fixed byte count, whatever the folder.
        /// </summary>
        public bool DriveFreeBytes(string folderName, out ulong freeBytes)
        {
            freeBytes = _free;
            return true;
        }
    }

    internal sealed class AppFolder : IDirectoryProvider
    {
        private readonly int _programs;
        public AppFolder(int programs) => _programs = programs;

        public string DownloadTempDirectoryName => "temp";
        public string GetAppDataFolder() => "/app";
        public string GetDefaultDownloadFolder() => "/downloads";
        public string GetDefaultTempDownloadsFolder() => "/tmp";
        public DirectoryInfo CreateDirectoryIfMissing(string path) => new DirectoryInfo(path);
        /// <summary>
        /// Returns _programs files named "p{i}.exe" plus settings.json; the search pattern is
        /// ignored.
        /// </summary>
        public string[] GetFiles(string path) => Enumerable.Range(0, _programs).Select(i => $"{path}/p{i}.exe").Concat(new[] { path + "/settings.json" }).ToArray();
        public string[] GetFiles(string path, string searchPattern) => GetFiles(path);
    }
}
