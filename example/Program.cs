using System;
using System.Linq;
using System.Threading.Tasks;
using AnalyticsTrackers;
using Brilenex.Apis;
using Brilenex.Convert.Models;
using Brilenex.Framework;
using Brilenex.ID3Tags;
using Brilenex.ID3Tags.PreviewDownloader;
using Brilenex.Identification;
using Brilenex.InApps.Paddle.LicenseChecker;
using Brilenex.Logic.Download;
using Brilenex.Logic.Download.Factories;
using Brilenex.Logic.Download.Model.Decorators;
using Brilenex.Logic.InApps;
using Brilenex.Logic.InApps.Checkers;
using Brilenex.Logic.Parsers;
using Brilenex.Logic.Today;
using Brilenex.Logic.Workflow;
using Brilenex.Logic.Workflow.Models;
using Brilenex.MediaSources;
using Brilenex.MediaSources.Dailymotion;
using Brilenex.MediaSources.Dailymotion.Providers;
using Brilenex.MediaSources.Enums;
using Brilenex.MediaSources.Exceptions;
using Brilenex.MediaSources.Facebook;
using Brilenex.MediaSources.Instagram;
using Brilenex.MediaSources.Models;
using Brilenex.MediaSources.TikTok;
using Brilenex.MediaSources.TikTok.Api;
using Brilenex.MediaSources.Vimeo;
using Brilenex.MediaSources.Vimeo.Providers;
using Brilenex.MediaSources.YouTube;
using Brilenex.MediaSources.YouTube.Api;
using Brilenex.MediaSources.YouTube.Builders;
using Brilenex.MediaSources.YouTube.Logic;
using Brilenex.MediaSources.YouTube.Logic.Decipherers;
using Brilenex.MediaSources.YouTube.Parsers;
using Brilenex.OperatingSystem.IO;
using Brilenex.OperatingSystem.Registry;
using Brilenex.Providers;
using Brilenex.Settings;
using Brilenex.Storage;
using Brilenex.Storage.Builders;
using Brilenex.Storage.Models;
using Brilenex.Ytdl;
using StandIn.Wmi;

namespace Example
{
    /// <summary>
    /// Builds the libraries' classes as the application does and takes one URL through the chain:
    /// find its host, read its media info and download links, store it as a task, and let the
    /// download provider fetch, convert and tag it while the task records each stage.
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var format = ConversionFormat.Mp3;
            // Enum.TryParse ignores case here, so "mp3" and "MP3" both work. Unknown is refused as
            // a target format.
            if (args.Length < 1 || args.Length > 2 ||
                (args.Length == 2 && (!Enum.TryParse(args[1], true, out format) || format == ConversionFormat.Unknown)))
            {
                // The exit codes are 2 for bad arguments, 1 for any error, 3 for a cancelled
                // download and 0 for success.
                Console.Error.WriteLine("usage: mono Example.exe <url> [" +
                    string.Join("|", Enum.GetNames(typeof(ConversionFormat)).Skip(1)) + "]   (default Mp3)");
                return 2;
            }

            try
            {
                // GetResult rethrows the task's own exception rather than an AggregateException,
                // so Describe starts from the real cause.
                return RunAsync(args[0], format).GetAwaiter().GetResult();
            }
            catch (Exception exception)
            {
                Console.WriteLine("error: " + Describe(exception));
                return 1;
            }
        }

        private static async Task<int> RunAsync(string url, ConversionFormat format)
        {
            // Operating system, settings and the backend.
            var directories = new DirectoryProvider();
            var files = new FileProvider();
            var registry = new RegistryProvider();
            // The folder must exist before the analytics log path inside it is written to.
            var appData = directories.CreateDirectoryIfMissing(directories.GetAppDataFolder()).FullName;
            var analyticsLog = System.IO.Path.Combine(appData, "analytics.log");
            var settings = new AppSettingsProvider(new OldSettingsProvider(), files, directories);
            var api = new BrilenexApiClient(new AppVersionProvider());
            var clientId = new ClientIdProvider(registry, new HardwareParametersService());
            var amplitude = new LoggingAmplitudeTracker(analyticsLog);
            var clock = new SystemClock();
            var cookies = new NoCookieProvider();

            // Licence: the server's answer, cached in the settings as a salted hash.
            var licensing = new LicensingService(
                new CachingInAppProductLicenseChecker(
                    new PaddleInAppProductLicenseChecker(api.LicenseApi),
                    new UserSettingsCryptoProductsCache(new StatusEncryptor(clientId), settings)),
                clientId, new ConsoleDispatcherHelper(), amplitude);

            // Hosts.
            var resolver = new HostUrlResolver(new IMediaSource[]
            {
                CreateYoutubeHost(api, cookies, new RegistryAppSettingsProvider(registry), clock),
                new VimeoHost(new VimeoVideoInfoProvider()),
                new InstagramHost(Ytdl(), cookies),
                new TikTokHost(Ytdl(), new TikTokProvider(new TikTokApiClient().TikTokEmbedApi)),
                new DailymotionHost(new DailymotionMediaInfoProvider(), Ytdl(), cookies),
                new FacebookHost(Ytdl(), cookies)
            });

            // Downloads: quota, files, tracks, tags and the task list in SQLite.
            var multiPartDownloads = new MultiPartDownloadFactory();
            var parameters = new DownloadParameters(licensing, settings,
                new TodayService(clock, api.DateTimeApi, new WorldTimeApi()), multiPartDownloads, registry, amplitude);
            var quotaKnown = new TaskCompletionSource<bool>();
            // TrySetResult is used because the event can fire more than once, and a second
            // SetResult would throw.
            parameters.FreeDownloadsLeftChanged += (sender, e) => quotaKnown.TrySetResult(true);
            var fileHelper = new DownloadFileHelper(directories, files, settings.AppSettings.Download);
            var tagsEditor = new ID3TagsEditor(new PreviewDownloader());
            var downloads = new DownloadProvider(settings, licensing, parameters, resolver,
                new LoggingAnalyticsTracker(analyticsLog),
                new DownloadTrackFactory(fileHelper, cookies, multiPartDownloads),
                fileHelper, tagsEditor, directories, new ArtistParser(), new VideoCheckProvider(api.VideoCheckApi));
            var repository = new MediaTaskRepository(new MediaContextFactory(new RepositoryPathBuilder()),
                new MediaTaskConditionBuilder());
            // The provider and the decorator factory share one repository, so the row read back
            // after the download is the one the task updated.
            var tasks = new MediaTaskProvider(repository, new MediaTaskDecoratorFactory(repository, downloads));

            try
            {
                Console.WriteLine($"1. classify {url}");
                // An unrecognised host becomes an exception here, which Main reports with exit
                // code 1.
                var host = resolver.GetHostByUrl(url) ?? throw new VideoHostNotResolvedException(url);
                var check = host.CheckUrl(url);
                Console.WriteLine($"   host {host.HostType} ({host.GetType().Name}), check {check}");
                // All three redirect results are resolved first, so the media info and the task id
                // come from the final URL.
                if (check == MediaSourceUrlCheckResult.NeedRedirect || check == MediaSourceUrlCheckResult.Redirect ||
                    check == MediaSourceUrlCheckResult.RedirectUrl)
                {
                    url = await host.GetRedirectedUrlAsync(url).ConfigureAwait(false);
                    Console.WriteLine($"   redirected to {url}");
                }

                Console.WriteLine("2. media info");
                var info = await host.GetSourceMediaInfoAsync(url).ConfigureAwait(false);
                Console.WriteLine($"   \"{info.Title}\" by {info.AuthorName}, {info.Duration}, preview {info.ThumbnailUrl}");

                Console.WriteLine($"3. download links for {format}");
                // The same id, format and isHd go to the exists check, the add and the lookup.
                // Changing one of them alone would make the lookup miss the task just added.
                const bool isHd = false;
                var links = await host.GetDownloadMediaInfoAsync(url, 480, 128, format).ConfigureAwait(false);
                // Either stream can be null, so only the links that are present are printed.
                foreach (var link in new[] { links.VideoStream, links.AudioStream }.Where(link => link != null))
                {
                    Console.WriteLine($"   {link.SourceMediaType} {link.FrameSize}p {link.Bitrate}k {link.DownloadUrl}");
                }

                Console.WriteLine("4. licence and free downloads");
                // This waits at most 30 s for the first quota change. On timeout it carries on
                // with whatever FreeDownloadsLeft holds, because WhenAny does not throw.
                await Task.WhenAny(quotaKnown.Task, Task.Delay(TimeSpan.FromSeconds(30))).ConfigureAwait(false);
                Console.WriteLine($"   licensed {licensing.GetIsLicensed()}, free downloads left today {parameters.FreeDownloadsLeft}");

                Console.WriteLine($"5. task in {new RepositoryPathBuilder().GetPath()}");
                var id = host.GetIdFromUrl(url);
                await tasks.LoadFromDbAsync().ConfigureAwait(false);
                // Running twice with the same URL and format reuses the stored task instead of
                // adding a second one.
                if (!await tasks.IsTaskExistAsync(id, format, isHd).ConfigureAwait(false))
                {
                    await tasks.AddAsync(new MediaSourceInfo(id, info.Title, info.AuthorName, info.Duration,
                        info.ThumbnailUrl, url, MediaSourceType.Video), format, isHd).ConfigureAwait(false);
                }
                // The cast throws InvalidCastException if the provider hands back another kind of
                // decorator.
                var task = (MediaTaskSingleDecorator)await tasks.GetTaskByMediaId(id, format, isHd).ConfigureAwait(false);
                Console.WriteLine($"   task #{task.Id} queued");

                var finished = await WatchAsync(task, licensing, parameters).ConfigureAwait(false);

                // The row is read back from the repository rather than the in-memory task, so the
                // output shows what was persisted.
                var stored = await repository.GetById(task.Id).ConfigureAwait(false);
                Console.WriteLine($"6. stored task #{stored.Id}: {stored.Status} {stored.State} {stored.FilePath}" +
                    (stored.ErrorMessage == null ? "" : $" error \"{stored.ErrorMessage}\""));
                if (finished.IsFaulted)
                {
                    Console.WriteLine("error: " + Describe(finished.Exception));
                    return finished.Exception is OperationCanceledException ? 3 : 1;
                }

                // Only audio results are opened with TagLib to check the tags written. The using
                // block releases the file handle.
                if (task.IsAudio)
                {
                    using (var file = TagLib.File.Create(stored.FilePath))
                    {
                        Console.WriteLine($"   tags: title \"{file.Tag.Title}\", performer \"{file.Tag.FirstPerformer}\", " +
                            $"album artist \"{file.Tag.FirstAlbumArtist}\", {file.Tag.Pictures.Length} picture(s)");
                    }
                }
                Console.WriteLine($"result: {stored.FilePath}");
                return 0;
            }
            finally
            {
                // These run on every path out, including exceptions thrown before the download
                // starts.
                downloads.Dispose();
                parameters.Dispose();
            }
        }

        /// <summary>
        /// Queues the task and prints its stages until the download ends. Unlicensed with no free
        /// download left, the provider starts nothing; then the task is paused, as the application
        /// does, which takes it off the queue.
        /// </summary>
        private static async Task<TryResult<bool>> WatchAsync(MediaTaskSingleDecorator task,
            ILicensingService licensing, DownloadParameters parameters)
        {
            // The download is started once. The loop below only polls it.
            var run = task.DownloadAsync();
            var shown = string.Empty;
            var waited = 0;
            // This polls every 250 ms. WhenAny returns whichever task finished first, so the loop
            // ends as soon as the download completes.
            while (await Task.WhenAny(run, Task.Delay(250)).ConfigureAwait(false) != run)
            {
                var stage = task.Status + (task.Status == MediaTaskStatus.Download || task.Status == MediaTaskStatus.Convert
                    ? $" {task.Progress}%" : "");
                // A line is printed only when the status or the percentage changes.
                if (stage != shown)
                {
                    Console.WriteLine("   " + stage);
                    shown = stage;
                }

                // ++waited is reached only while all three conditions hold. The pause therefore
                // comes after 8 such polls, about 8 × 250 ms = 2 s. Because the test is == 8,
                // Pause is called at most once.
                if (task.Status == MediaTaskStatus.Wait && !licensing.GetIsLicensed() && parameters.FreeDownloadsLeft == 0 && ++waited == 8)
                {
                    Console.WriteLine("   no free download left today and no licence: the download does not start");
                    task.Pause();
                }
            }

            // The task has already completed, so this returns its result at once.
            return await run.ConfigureAwait(false);
        }

        /// <summary>
        /// Each call builds a new factory, so each host gets its own instance.
        /// </summary>
        private static IYtdlWrapperFactory Ytdl()
        {
            return new YtdlWrapperFactory(new YtdlBinariesProvider(new YtdlConfigurationProvider()));
        }

        private static YoutubeHost CreateYoutubeHost(BrilenexApiClient api, NoCookieProvider cookies,
            IRegistryAppSettingsProvider registry, SystemClock clock)
        {
            var urlBuilder = new YouTubeUrlBuilder();
            var clientVersion = new YouTubeClientVersionProvider(registry);
            // One HTTP client factory serves the decipherer, media info, playlist and channel
            // providers, so they share cookies and the client version.
            var httpClients = new YouTubeHttpClientFactory(cookies, clientVersion);
            var parser = new YouTubeParser(urlBuilder);
            var queryParser = new YouTubeQueryParser();
            var decipherer = new Decipherer(new DeciphererAlgorithmProvider(api.DecipherApi, new DeciphererAlgorithmCache(),
                new DeciphererAlgorithmExtractor(httpClients, urlBuilder), clock));
            var mediaInfo = new YouTubeMediaInfoProvider(httpClients, urlBuilder, parser, queryParser, new YouTubeTrackParser(),
                clientVersion, new YouTubeApiProvider(httpClients, urlBuilder), decipherer,
                new NSigDecoder(queryParser, parser, new JsAlgorithmProvider(api.JsExecuteApi, clock)));
            // These are exceptions the provider recovered from. They are only printed and do not
            // stop the run.
            mediaInfo.HandledException += (sender, e) => Console.WriteLine("   (handled) " + e.Value.Message);

            return new YoutubeHost(mediaInfo, new VideoDownloadInfoSelector(),
                new YouTubePlaylistProvider(cookies, httpClients, urlBuilder, parser),
                urlBuilder, new YouTubeChannelProvider(parser, cookies, httpClients, urlBuilder));
        }

        private static string Describe(Exception exception)
        {
            var text = exception.GetType().Name + ": " + exception.Message;
            // The message follows the inner-exception chain, for example "HttpRequestException: a
            // <- SocketException: b".
            return exception.InnerException == null ? text : text + " <- " + Describe(exception.InnerException);
        }
    }
}
