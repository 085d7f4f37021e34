using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.MediaSources;
using Brilenex.MediaSources.Dailymotion;
using Brilenex.MediaSources.Dailymotion.Providers;
using Brilenex.MediaSources.Facebook;
using Brilenex.MediaSources.HttpProvider;
using Brilenex.MediaSources.Instagram;
using Brilenex.MediaSources.TikTok;
using Brilenex.MediaSources.TikTok.Api;
using Brilenex.MediaSources.Vimeo;
using Brilenex.MediaSources.Vimeo.Models;
using Brilenex.MediaSources.Vimeo.Providers;
using Brilenex.Ytdl;
using StandIn;
using Tiny.RestClient;
using Xunit;

// Each test sets XDG_CONFIG_HOME (process-wide) to its own folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Hosts.Tests
{
    /// <summary>
    /// One temp folder per test: the yt-dlp stand-in (stubs/yt-dlp) installed under the names and in the folder
    /// where YtdlBinariesProvider looks, its map file beside it, and a stand-in web server over "www".
    /// </summary>
    internal sealed class Site : IDisposable
    {
        /// <summary>
        /// Read before the constructor overwrites it, so Dispose can restore it.
        /// </summary>
        private readonly string _oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public Site(params string[] binaries)
        {
            Root = Path.Combine(Path.GetTempPath(), "hosts-tests-" + Guid.NewGuid().ToString("N"));
            Www = Path.Combine(Root, "www");
            Directory.CreateDirectory(Www);
            // Mono reads XDG_CONFIG_HOME on every GetFolderPath(ApplicationData) call.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
            // This must come after XDG_CONFIG_HOME is set, so Bin lies under this site's own
            // config folder.
            Bin = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Brilenex.Common.ConfigurationTokens.ApplicationAppDataRoamingName);
            Directory.CreateDirectory(Bin);
            foreach (var name in binaries)
            {
                var path = Path.Combine(Bin, name);
                // The yt-dlp script from the test output folder is copied under each requested
                // name.
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "yt-dlp"), path);
                // The copy is made executable explicitly, and a failure stops the test.
                Run("chmod", $"755 \"{path}\"");
            }
            Server = new StandInServer(Www);
        }

        public string Root { get; }
        public string Www { get; }
        public string Bin { get; }
        public StandInServer Server { get; }

        public string Url(string path) => Server.BaseUrl + path;

        public void Write(string path, string text)
        {
            var full = Path.Combine(Www, path);
            Directory.CreateDirectory(Path.GetDirectoryName(full));
            // "{base}" becomes the server's URL, so links in the page lead back to the same
            // server.
            File.WriteAllText(full, text.Replace("{base}", Server.BaseUrl));
        }

        /// <summary>Serves a clip made by ffmpeg at /name and maps the page URL to it for the yt-dlp stand-in.</summary>
        public void Media(string pageUrl, string name, string formatId, string title = "Clip one", string artist = "someone", string comment = "my cat #funny")
        {
            // This makes a 1-second 640×360 test pattern at 10 fps with silent 8 kHz mono audio.
            // Title, artist and comment are stored as metadata, and -y overwrites an earlier file.
            Run("ffmpeg", "-v error -y -f lavfi -i testsrc=size=640x360:rate=10 -f lavfi -i anullsrc=r=8000:cl=mono -t 1 -shortest " +
                $"-metadata \"title={title}\" -metadata \"artist={artist}\" -metadata \"comment={comment}\" \"{Path.Combine(Www, name)}\"");
            // One tab-separated line per clip: page URL, local file, served URL, format id. Lines
            // are appended, so a site can serve several clips.
            File.AppendAllText(Path.Combine(Bin, "yt-dlp.map"), $"{pageUrl}\t{Path.Combine(Www, name)}\t{Url(name)}\t{formatId}\n");
        }

        public IYtdlWrapperFactory Ytdl() => new YtdlWrapperFactory(new YtdlBinariesProvider(new YtdlConfigurationProvider()));

        public IMediaSource Host(string name)
        {
            switch (name)
            {
                case "instagram":
                    return new InstagramHost(Ytdl(), new NoCookies());
                case "tiktok":
                    // The TikTok embed API is pointed at the local server's base URL.
                    return new TikTokHost(Ytdl(), new TikTokProvider(new TikTokEmbedApi(new TinyRestClient(new HttpClient(), Server.BaseUrl))));
                case "dailymotion":
                    // Only this client is routed through ToServer. The other hosts reach the
                    // server through the map.
                    return new DailymotionHost(new DailymotionMediaInfoProvider(new HttpClient(new ToServer(Server.Port))), Ytdl(), new NoCookies());
                case "facebook":
                    return new FacebookHost(Ytdl(), new NoCookies());
                default:
                    // Any name not listed gives Vimeo.
                    return new VimeoHost(new LocalVimeo(Server.BaseUrl));
            }
        }

        public void Dispose()
        {
            Server.Dispose();
            // The variable is restored before the folder is deleted, even if it was unset (null).
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _oldConfigHome);
            Directory.Delete(Root, true);
        }

        private static void Run(string program, string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardError = true }))
            {
                // Standard error is read to the end before WaitForExit, so a full pipe buffer
                // cannot block the child.
                var error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                // A nonzero exit fails the test with the program's error text.
                Assert.True(process.ExitCode == 0, program + ": " + error);
            }
        }
    }

    /// <summary>The host app's cookie jar, empty.</summary>
    internal sealed class NoCookies : ICookieProvider
    {
        /// <summary>
        /// The accessors store nothing, so handlers are never called.
        /// </summary>
        public event EventHandler CookieCollectionChanged { add { } remove { } }
        public CookieCollection GetCookieCollection() => new CookieCollection();
        public bool IsContainCookiesWithDomain(string domain) => false;
        public string GetTempFilePathForCookiesByDomain(string domain) => string.Empty;
    }

    /// <summary>Sends every request of an injected HttpClient to the stand-in server, keeping path and query.</summary>
    internal sealed class ToServer : DelegatingHandler
    {
        private readonly int _port;

        public ToServer(int port) : base(new HttpClientHandler()) => _port = port;

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Scheme, host and port are forced to the local server, while path and query are kept,
            // so https links reach it over plain http.
            request.RequestUri = new UriBuilder(request.RequestUri) { Scheme = "http", Host = "127.0.0.1", Port = _port }.Uri;
            return base.SendAsync(request, cancellationToken);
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
}
