using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Convert.Models;
using Brilenex.MediaSources.Dailymotion.Providers;
using Brilenex.MediaSources.Instagram.Providers;
using TestSupport;
using Xunit;

namespace Hosts.Tests
{
    public class MediaTests
    {
        /// <summary>
        /// For Facebook, the watch?v= link is handed to the downloader as video.php?v=, so the map
        /// entry must use that form.
        /// </summary>
        [Theory]
        [InlineData("instagram", "https://www.instagram.com/p/BxYz12_a/", "https://www.instagram.com/p/BxYz12_a/", "mp4", "youtube-dl.exe")]
        [InlineData("tiktok", "https://www.tiktok.com/@some.one/video/6900000000000000001", "https://www.tiktok.com/@some.one/video/6900000000000000001", "mp4", "yt-dlp.exe")]
        [InlineData("dailymotion", "https://www.dailymotion.com/video/x7tgad0", "https://www.dailymotion.com/video/x7tgad0", "http-360", "youtube-dl.exe")]
        [InlineData("facebook", "https://www.facebook.com/watch/?v=1234567890", "https://www.facebook.com/video.php?v=1234567890", "sd_src", "youtube-dl.exe")]
        public async Task GetsInfoAndDownloadLinkThroughYtdl(string host, string url, string ytdlUrl, string formatId, string binary)
        {
            // Only the host's second choice is installed: the first binary is missing and the host falls back.
            using (var site = new Site(binary))
            {
                // This maps the URL the host passes on to the served clip and its format id.
                site.Media(ytdlUrl, "clip.mp4", formatId);
                var source = site.Host(host);

                var info = await source.GetSourceMediaInfoAsync(url);
                File.Delete(Path.Combine(site.Bin, binary)); // from here on only the cached track info can answer
                var download = await source.GetDownloadMediaInfoAsync(url, 480, 128, ConversionFormat.Mp4);

                // The clip is about one second long but not exactly, so the duration is rounded.
                Assert.Equal(("Clip one", 1, "someone"), (info.Title, (int)Math.Round(info.Duration.TotalSeconds), info.AuthorName));
                // The download URL is the served URL from the map entry.
                Assert.Equal(site.Url("clip.mp4"), download.VideoStream.DownloadUrl);
            }
        }

        [Fact]
        public async Task DailymotionReadsItsApiFirst()
        {
            using (var site = new Site())
            {
                site.Write("video/x7tgad0", "{\"title\":\"Api title\",\"duration\":75,\"owner.screenname\":\"someone\",\"thumbnail_small_url\":\"{base}t.jpg\"}");

                var info = await site.Host("dailymotion").GetSourceMediaInfoAsync("https://www.dailymotion.com/video/x7tgad0");

                Assert.Equal(("Api title", 75, "someone", site.Url("t.jpg")), (info.Title, (int)info.Duration.TotalSeconds, info.AuthorName, info.ThumbnailUrl));
                // Only one request is made: the API answer alone fills the info. The query must
                // list exactly these fields in this order.
                Assert.Equal("fields=duration,title,thumbnail_small_url,owner.screenname", site.Server.Requests.Single().Query);
            }
        }

        [Theory]
        [InlineData("dailymotion", "https://www.dailymotion.com/video/x7tgad0")]
        [InlineData("instagram", "https://www.instagram.com/p/BxYz12_a/")]
        [InlineData("facebook", "https://www.facebook.com/watch/?v=1234567890")]
        public async Task DownloadLinksPassCancellationThrough(string host, string url)
        {
            using (var site = new Site("youtube-dl.exe"))
            {
                // The token is already cancelled, so the call must throw instead of returning a
                // link.
                await Assert.ThrowsAnyAsync<OperationCanceledException>(() => site.Host(host).GetDownloadMediaInfoAsync(
                    url, 480, 128, ConversionFormat.Mp4, new CancellationToken(true)));
            }
        }

        [Fact]
        public async Task DailymotionEmbedPageWithoutLinksGivesNone()
        {
            using (var site = new Site())
            using (new HttpsProxy(site.Server))
            {
                // The only quality has an empty URL, which must give null instead of an empty
                // link.
                site.Write("www.dailymotion.com/embed/video/x7tgad0", "<script>var config = {\"qualities\":{\"240\":[{\"type\":\"video/mp4\",\"url\":\"\"}]},\"x\":1};</script>");

                Assert.Null(await new DailymotionVideoDownloadInfoProvider().GetAsync("x7tgad0"));
            }
        }

        [Fact]
        public async Task InstagramPageGivesPlainVideoAndPreviewUrls()
        {
            using (var site = new Site())
            {
                // The &amp; entities in the meta tags must come back decoded as plain &.
                site.Write("p/BxYz12_a", "<meta property=\"og:title\" content=\"A post\" /><meta property=\"og:image\" content=\"https://cdn.example/p.jpg?a=1&amp;b=2\" />" +
                    "<meta property=\"og:video\" content=\"https://cdn.example/v.mp4?a=1&amp;b=2\" />");
                // ToServer keeps path and query, so the page is looked up at "p/BxYz12_a".
                var provider = new InstagramMediaInfoProvider(new HttpClient(new ToServer(site.Server.Port)));

                Assert.Equal("https://cdn.example/v.mp4?a=1&b=2", await provider.GetDownloadUrlAsync("https://www.instagram.com/p/BxYz12_a"));
                Assert.Equal("https://cdn.example/p.jpg?a=1&b=2", (await provider.GetMediaInfoAsync("https://www.instagram.com/p/BxYz12_a")).PreviewSource);
            }
        }

        /// <summary>
        /// The title is the author name plus the text before the first tag. A description of tags
        /// only gives the author name alone.
        /// </summary>
        [Theory]
        [InlineData("my cat #funny #cat", "bob my cat")]
        [InlineData("#fyp #cat", "bob")]
        public async Task TikTokTitleAddsTheTextBeforeTheTags(string description, string expected)
        {
            const string url = "https://www.tiktok.com/@bob/video/6900000000000000001";
            using (var site = new Site("youtube-dl.exe"))
            {
                site.Media(url, "clip.mp4", "mp4", "bob", "bob", description);

                var info = await site.Host("tiktok").GetSourceMediaInfoAsync(url);

                Assert.Equal(expected, info.Title);
            }
        }

        /// <summary>
        /// The lowest height not below the request is chosen, or else the highest: 360 gives 360,
        /// 480 gives 720, and 1080 falls back to 720.
        /// </summary>
        [Theory]
        [InlineData(360, "v360.mp4")]
        [InlineData(480, "v720.mp4")]
        [InlineData(1080, "v720.mp4")]
        public async Task VimeoReadsThePlayerConfig(int resolution, string expected)
        {
            using (var site = new Site())
            {
                // The page only names config_url, so title, duration and files all come from a
                // second request for config.json.
                site.Write("76979871.html", "<html><script>window.clip_page_config = {\"clip\":{\"id\":76979871},\"player\":{\"config_url\":\"{base}config.json\"}};</script></html>");
                site.Write("config.json", "{\"request\":{\"files\":{\"progressive\":[{\"url\":\"{base}v360.mp4\",\"height\":360},{\"url\":\"{base}v720.mp4\",\"height\":720}]},\"lang\":\"en\"}," +
                    "\"video\":{\"title\":\"Vimeo clip\",\"duration\":62,\"owner\":{\"name\":\"someone\"},\"thumbs\":{\"640\":\"{base}t.jpg\"}}}");
                var source = site.Host("vimeo");

                var info = await source.GetSourceMediaInfoAsync("https://vimeo.com/76979871");
                var download = await source.GetDownloadMediaInfoAsync("https://vimeo.com/76979871", resolution, 128, ConversionFormat.Mp4);

                Assert.Equal(("Vimeo clip", 62, "someone"), (info.Title, (int)info.Duration.TotalSeconds, info.AuthorName));
                Assert.Equal(site.Url(expected), download.VideoStream.DownloadUrl);
                // Every request, for the page and for the config, must carry a User-Agent
                // containing Firefox/12.0.
                Assert.All(site.Server.Requests, r => Assert.Contains("Firefox/12.0", r.Headers["User-Agent"]));
            }
        }
    }
}
