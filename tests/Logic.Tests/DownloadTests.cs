using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AnalyticsTrackers;
using Brilenex.Convert.Models;
using Brilenex.ID3Tags;
using Brilenex.ID3Tags.PreviewDownloader;
using Brilenex.Logic.Download;
using Brilenex.Logic.Download.Factories;
using Brilenex.Logic.Download.Model.Decorators;
using Brilenex.Logic.Parsers;
using Brilenex.Logic.Workflow;
using Brilenex.Logic.Workflow.Models;
using Brilenex.MediaSources;
using Brilenex.MediaSources.Enums;
using Brilenex.MediaSources.Models;
using Brilenex.MediaSources.Vimeo;
using Brilenex.MediaSources.Vimeo.Models;
using Brilenex.MediaSources.Vimeo.Providers;
using Brilenex.OperatingSystem.IO;
using Brilenex.Storage;
using Brilenex.Storage.Builders;
using Brilenex.Storage.Models;
using StandIn;
using Xunit;

namespace Logic.Tests
{
    /// <summary>
    /// A download provider over the real Vimeo host, whose pages and clip the stand-in server
    /// serves, and a task list in SQLite. Unlicensed, with a fresh daily quota.
    /// </summary>
    internal sealed class Downloads : IDisposable
    {
        /// <summary>
        /// Each instance gets its own folder, and Dispose deletes it recursively, so the database,
        /// the served files, the output and the log never outlive one test.
        /// </summary>
        public readonly string Root = Temp.Folder();
        public readonly string Out;
        public readonly StandInServer Server;
        public readonly Settings Settings = new Settings();
        public readonly MemoryRegistry Registry = new MemoryRegistry();
        public readonly MultiPartDownloadFactory Factory = new MultiPartDownloadFactory();
        public readonly Resolver Resolver;
        public readonly DownloadParameters Parameters;
        public readonly DownloadProvider Provider;

        public Downloads()
        {
            // The served folder must exist before StandInServer is built over it.
            var www = Directory.CreateDirectory(Path.Combine(Root, "www")).FullName;
            Out = Path.Combine(Root, "out");
            Server = new StandInServer(www);
            Settings.AppSettings.Download.DownloadPath = Out;
            // Temp files then go under Out, so the check that only the mp3 is left under Out also
            // covers them.
            Settings.AppSettings.Download.IsTempInDownloadFolder = true;
            // The wrapper counts URL lookups; a count of 0 shows a queued download never reached
            // the host stage.
            Resolver = new Resolver(new HostUrlResolver(new[] { new VimeoHost(new LocalVimeo(Server.BaseUrl)) }));
            var licence = new Unlicensed();
            // The same Factory and Registry instances are passed here, so the quota test can read
            // the faked speed on Factory and rebuild parameters over Registry.
            Parameters = new DownloadParameters(licence, Settings, new Today(), Factory, Registry, new LoggingAmplitudeTracker(Log));
            var directories = new DirectoryProvider();
            var files = new DownloadFileHelper(directories, new FileProvider(), Settings.AppSettings.Download);
            // The video check is asked for YouTube links only.
            Provider = new DownloadProvider(Settings, licence, Parameters, Resolver, new LoggingAnalyticsTracker(Log),
                new DownloadTrackFactory(files, null, Factory), files, new ID3TagsEditor(new PreviewDownloader()),
                directories, new ArtistParser(), null);
        }

        /// <summary>
        /// Inside Root, so it is deleted with the rest; both trackers append to this one file.
        /// </summary>
        public string Log => Path.Combine(Root, "analytics.log");


        public string Www(string name) => Path.Combine(Root, "www", name);

        /// <summary>
        /// The URL has the vimeo.com form that LocalVimeo rewrites to "{id}.html" on the server.
        /// </summary>
        public MediaTaskSingleDecorator Task(long id) =>
            new MediaTaskSingleDecorator(new MediaTask(new MediaTaskEntity { Id = id, Url = "https://vimeo.com/" + id, Type = "Single" }), null, Provider);

        /// <summary>
        /// Provider goes first, then the server; Root is deleted last because it holds Out, the
        /// database and the log.
        /// </summary>
        public void Dispose()
        {
            Provider.Dispose();
            Server.Dispose();
            Directory.Delete(Root, true);
        }
    }

    /// <summary>
    /// Counts GetHostByUrl calls. Tests assert Calls == 0 to prove a download never got as far as
    /// resolving its link.
    /// </summary>
    internal sealed class Resolver : IHostUrlResolver
    {
        private readonly IHostUrlResolver _resolver;
        public int Calls;

        public Resolver(IHostUrlResolver resolver) => _resolver = resolver;

        public IMediaSource GetHostByUrl(string url)
        {
            Calls++;
            return _resolver.GetHostByUrl(url);
        }
    }

    /// <summary>The real Vimeo provider, asked for the local page "{id}.html" instead of https://vimeo.com/{id}.</summary>
    internal sealed class LocalVimeo : IVimeoVideoInfoProvider
    {
        private readonly VimeoVideoInfoProvider _provider = new VimeoVideoInfoProvider();
        private readonly string _baseUrl;

        public LocalVimeo(string baseUrl) => _baseUrl = baseUrl;

        public Task<IReadOnlyCollection<VimeoVideoDownloadInfo>> GetDownloadInfoAsync(string url) => _provider.GetDownloadInfoAsync(Local(url));
        public Task<VimeoMediaInfo> GetMediaInfoAsync(string id, string url) => _provider.GetMediaInfoAsync(id, Local(url));
        private string Local(string url) => url.Replace("https://vimeo.com/", _baseUrl) + ".html";
    }

    public class DownloadTests
    {
        /// <summary>
        /// Each Downloads has its own SQLite file under Root, so the only task in it is the one
        /// added here.
        /// </summary>
        private static async Task<(MediaTaskSingleDecorator, MediaTaskRepository)> AddTask(Downloads downloads, string url)
        {
            var repository = new MediaTaskRepository(new MediaContextFactory(new DbPath(Path.Combine(downloads.Root, "downloads.sqlite"))),
                new MediaTaskConditionBuilder());
            var tasks = new MediaTaskProvider(repository, new MediaTaskDecoratorFactory(repository, downloads.Provider));
            // The source info is fixed; only url differs between tests, and it decides which page,
            // if any, the server has.
            await tasks.AddAsync(new MediaSourceInfo("76979871", "Swift Fox - Night Drive {Live}", "fox", TimeSpan.FromSeconds(2),
                downloads.Server.BaseUrl + "cover.jpg", url, MediaSourceType.Video), ConversionFormat.Mp3, false);
            return ((MediaTaskSingleDecorator)(await tasks.GetTasksAsync()).Single(), repository);
        }

        [SQLiteFact]
        public async Task DownloadsInPartsConvertsToMp3TagsAndStoresDone()
        {
            using (var downloads = new Downloads())
            {
                // The page points back to config.json on the same server through
                // clip_page_config.config_url.
                File.WriteAllText(downloads.Www("76979871.html"), "<script>window.clip_page_config = {\"player\":{\"config_url\":\"" + downloads.Server.BaseUrl + "config.json\"}};</script>");
                // A single progressive file at 240p; duration 2 matches the 2-second clip made
                // next.
                File.WriteAllText(downloads.Www("config.json"), "{\"request\":{\"files\":{\"progressive\":[{\"url\":\"" + downloads.Server.BaseUrl +
                    "clip.mp4\",\"height\":240}]},\"lang\":\"en\"},\"video\":{\"title\":\"t\",\"duration\":2,\"owner\":{\"name\":\"fox\"},\"thumbs\":{}}}");
                // Needs ffmpeg on PATH. It writes a 2-second 320x240 clip with a 440 Hz tone.
                Temp.Ffmpeg($"-f lavfi -i testsrc=size=320x240:rate=10 -f lavfi -i sine=frequency=440 -t 2 -shortest \"{downloads.Www("clip.mp4")}\"");
                // A 16x16 image served as cover.jpg, the thumbnail URL given in AddTask; it
                // becomes the one embedded picture.
                Temp.Ffmpeg($"-f lavfi -i color=c=red:s=16x16 -frames:v 1 \"{downloads.Www("cover.jpg")}\"");
                var (task, repository) = await AddTask(downloads, "https://vimeo.com/76979871");

                var result = await task.DownloadAsync();

                Assert.False(result.IsFaulted, result.Exception?.ToString());
                var stored = await repository.GetById(task.Id);
                // The file name keeps the whole title, braces included; the extension takes the
                // casing of the enum name.
                var mp3 = Path.Combine(downloads.Out, "Swift Fox - Night Drive {Live}.Mp3");
                Assert.Equal((MediaTaskStatus.Done, MediaTaskState.Ok, mp3, null), (stored.Status, stored.State, stored.FilePath, stored.ErrorMessage));
                using (var file = TagLib.File.Create(mp3))
                {
                    // The tags come from the parsed title: artist before " - ", and "{Live}" is
                    // dropped from the song.
                    Assert.Equal(("Night Drive", "Swift Fox", 1), (file.Tag.Title, file.Tag.FirstPerformer, file.Tag.Pictures.Length));
                    // Only audio remains after conversion; the video track is gone.
                    Assert.Equal(TagLib.MediaTypes.Audio, file.Properties.MediaTypes);
                    // A range rather than exactly 2 s, to allow for encoder padding.
                    Assert.InRange(file.Properties.Duration.TotalSeconds, 1.5, 2.5);
                }
                // The clip came in byte ranges, and only the final file is left.
                Assert.True(downloads.Server.Requests.Count(r => r.Path == "/clip.mp4" && r.Headers.Keys.Any(k => k.Equals("Range", StringComparison.OrdinalIgnoreCase))) > 2);
                Assert.Equal(new[] { mp3 }, Directory.GetFiles(downloads.Out, "*", SearchOption.AllDirectories));
                // One of the three free daily downloads has been used.
                Assert.Equal(2, downloads.Parameters.FreeDownloadsLeft);
                Assert.Contains("Mp3", File.ReadAllText(downloads.Log));
            }
        }

        [SQLiteFact]
        public async Task FailedDownloadStoresErrorWithMessage()
        {
            using (var downloads = new Downloads())
            {
                // No page is written for 11111, so resolving the video fails.
                var (task, repository) = await AddTask(downloads, "https://vimeo.com/11111");

                var result = await task.DownloadAsync();

                var stored = await repository.GetById(task.Id);
                Assert.Equal((MediaTaskState.Error, result.Exception.Message), (stored.State, stored.ErrorMessage));
                Assert.Equal("Can't resolve Video URL", stored.ErrorMessage);
                // Out may not have been created at all.
                Assert.False(Directory.Exists(downloads.Out) && Directory.GetFiles(downloads.Out, "*", SearchOption.AllDirectories).Any());
                // A failed download does not use up the quota.
                Assert.Equal(3, downloads.Parameters.FreeDownloadsLeft);
            }
        }

        [Fact]
        public async Task QuotaOfThreeFreeDownloadsThenSlowSpeedAndNothingStarts()
        {
            using (var downloads = new Downloads())
            {
                var parameters = downloads.Parameters;
                // An unlicensed user starts the day with 3 free downloads.
                Assert.Equal((3, false), (parameters.FreeDownloadsLeft, parameters.IsSpeedFaked));

                parameters.Downloaded();
                parameters.Downloaded();
                parameters.Downloaded();

                Assert.Equal((0, true, true), (parameters.FreeDownloadsLeft, parameters.IsSpeedFaked, downloads.Factory.IsSpeedFaked));
                // Only the bounds are checked, not one exact speed.
                Assert.InRange(downloads.Factory.FakeSpeedInKbps, 150, 249);
                Assert.InRange(downloads.Factory.FakeAudioSpeedInKbps, 60, 79);
                // The count is kept in the registry, the quota in the settings until the date changes.
                var sameDay = new DownloadParameters(new Unlicensed(), downloads.Settings, new Today(), new MultiPartDownloadFactory(), downloads.Registry, new LoggingAmplitudeTracker(downloads.Log));
                // One day after the default Today date of 2024-05-06, so the quota is fresh again.
                var nextDay = new DownloadParameters(new Unlicensed(), downloads.Settings, new Today { Date = new DateTime(2024, 5, 7) }, new MultiPartDownloadFactory(), downloads.Registry, new LoggingAmplitudeTracker(downloads.Log));
                Assert.Equal((3ul, 0, 3), (sameDay.DownloadsCount, sameDay.FreeDownloadsLeft, nextDay.FreeDownloadsLeft));

                // Unlicensed with no free download left, queued work waits.
                var waiting = downloads.Provider.DownloadMediaTaskAsync(downloads.Task(1));
                // Long enough for a started download to reach the resolver; the assertions that
                // follow hold only if it never did.
                await Task.Delay(1500);
                // The task counts as queued but was never resolved.
                Assert.Equal((0, false, 1), (downloads.Resolver.Calls, waiting.IsCompleted, downloads.Provider.GetTotalDownloadsCount()));

                // Queued again, the waiting call ends as cancelled and the new one waits.
                var task = downloads.Task(2);
                var first = downloads.Provider.DownloadMediaTaskAsync(task);
                var second = downloads.Provider.DownloadMediaTaskAsync(task);
                await Task.WhenAny(first, Task.Delay(3000));
                // If first is still pending after 3 s, null is passed and IsType fails.
                Assert.IsType<OperationCanceledException>(first.IsCompleted ? first.Result.Exception : null);
                Assert.False(second.IsCompleted);
            }
        }

        [SQLiteFact]
        public async Task PausingAWaitingTaskTakesItOffTheQueueAndStoresPause()
        {
            using (var downloads = new Downloads())
            {
                var (task, repository) = await AddTask(downloads, "https://vimeo.com/76979871");
                // Using up the free quota makes the next download wait instead of starting.
                downloads.Parameters.Downloaded();
                downloads.Parameters.Downloaded();
                downloads.Parameters.Downloaded();
                var run = task.DownloadAsync();
                // Gives the run time to reach its waiting state before Pause.
                await Task.Delay(1000);

                task.Pause();

                Assert.Same(run, await Task.WhenAny(run, Task.Delay(3000)));
                Assert.IsType<OperationCanceledException>((await run).Exception);
                Assert.Equal(MediaTaskState.Pause, (await repository.GetById(task.Id)).State);
                // The paused task has left the queue, so the total count is back to 0.
                Assert.Equal((0, 0), (downloads.Resolver.Calls, downloads.Provider.GetTotalDownloadsCount()));
            }
        }

        [Fact]
        public async Task DisposedProviderStartsNothing()
        {
            using (var downloads = new Downloads())
            {
                await Task.Delay(700);
                downloads.Provider.Dispose();

                var work = downloads.Provider.DownloadMediaTaskAsync(downloads.Task(1));
                await Task.Delay(1500);

                // The call neither starts nor ends; it stays pending.
                Assert.Equal((0, false), (downloads.Resolver.Calls, work.IsCompleted));
            }
        }

        [Fact]
        public void FileHelperNamesTempCopyAndLongFiles()
        {
            var dir = Temp.Folder();
            var settings = new Settings().AppSettings.Download;
            settings.DownloadPath = dir;
            settings.IsTempInDownloadFolder = true;
            var helper = new DownloadFileHelper(new DirectoryProvider(), new FileProvider(), settings);

            var temp = helper.BuildTempFilePath("7", true, ConversionFormat.Mp3, true, false);
            File.WriteAllText(temp, "x");
            // The first temp file now exists, so the same arguments give the "_1" name instead of
            // overwriting it.
            var next = helper.BuildTempFilePath("7", true, ConversionFormat.Mp3, true, false);
            var moved = helper.MoveFile("Song", "7", temp, dir, ConversionFormat.Mp3);
            // "Song.Mp3" now exists, so the copy name is "Song - Copy (1).Mp3".
            var copy = helper.GetCopyFilename("Song", "7", dir, ConversionFormat.Mp3);
            var untitled = helper.GetCopyFilename("", "7", dir, ConversionFormat.Mp4);
            // A 300-character title is cut so the whole path is 259 characters, one below the
            // Windows 260 limit, and ends in "....Mp3".
            var longName = helper.GetCopyFilename(new string('a', 300), "7", dir, ConversionFormat.Mp3);

            Assert.Equal(Path.Combine(dir, "temp", "7_192_A_Mp3.tmp"), temp);
            Assert.Equal(Path.Combine(dir, "temp", "7_192_A_Mp3_1.tmp"), next);
            Assert.Equal((Path.Combine(dir, "Song.Mp3"), true, false), (moved, File.Exists(moved), File.Exists(temp)));
            Assert.Equal(Path.Combine(dir, "Song - Copy (1).Mp3"), copy);
            Assert.Equal(Path.Combine(dir, "NO TITLE_7.Mp4"), untitled);
            Assert.Equal((259, true), (longName.Length, longName.EndsWith("a....Mp3")));
            Directory.Delete(dir, true);
        }
    }

    /// <summary>
    /// Points the repository at a file under the test's Root instead of the application's own
    /// location.
    /// </summary>
    internal sealed class DbPath : IRepositoryPathBuilder
    {
        private readonly string _path;
        public DbPath(string path) => _path = path;
        public string GetPath() => _path;
    }
}
