using System;
using System.Linq;
using System.Threading.Tasks;
using Brilenex.Convert.Models;
using Brilenex.MediaSources.Enums;
using Xunit;

namespace YouTube.Tests
{
    public sealed class YouTubeTests : IDisposable
    {
        /// <summary>
        /// The clean form is http, with no list or other parameters, whatever link it came from.
        /// </summary>
        private const string CleanVideoUrl = "http://www.youtube.com/watch?v=vid00000001";
        /// <summary>
        /// xUnit makes a new instance per test, so the server's request log holds only this test's
        /// requests.
        /// </summary>
        private readonly YouTubeSite _site = new YouTubeSite();

        public void Dispose() => _site.Dispose();

        /// <summary>
        /// The two watch-with-list links differ only in the list id; only PLtest0000001 is
        /// classified as a playlist.
        /// </summary>
        [Theory]
        [InlineData("https://www.youtube.com/watch?v=vid00000001", MediaSourceUrlCheckResult.Supported)]
        [InlineData("https://youtu.be/vid00000001", MediaSourceUrlCheckResult.Supported)]
        [InlineData("https://www.youtube.com/v/vid00000001", MediaSourceUrlCheckResult.Supported)]
        [InlineData("https://www.youtube.com/e/vid00000001", MediaSourceUrlCheckResult.Supported)]
        [InlineData("https://www.youtube.com/watch?v=vid00000001&list=PLnone0000001", MediaSourceUrlCheckResult.Supported)]
        [InlineData("https://www.youtube.com/watch?v=vid00000001&list=PLtest0000001", MediaSourceUrlCheckResult.IsPlaylist)]
        [InlineData("https://www.youtube.com/playlist?list=PLtest0000001", MediaSourceUrlCheckResult.IsPlaylist)]
        [InlineData("https://www.youtube.com/channel/UCtestchannel01", MediaSourceUrlCheckResult.IsChannel)]
        [InlineData("https://www.youtube.com/user/tester", MediaSourceUrlCheckResult.IsUser)]
        [InlineData("https://www.youtube.com/results?search_query=cats", MediaSourceUrlCheckResult.IsSearchQuery)]
        [InlineData("https://www.youtube.com/@tester", MediaSourceUrlCheckResult.Redirect)]
        [InlineData("https://example.com/watch", MediaSourceUrlCheckResult.NotSupported)]
        public void ClassifiesLinks(string url, MediaSourceUrlCheckResult expected)
        {
            Assert.Equal(expected, _site.Host.CheckUrl(url));
            // Only supported links go through the id round trip to the clean URL.
            if (expected == MediaSourceUrlCheckResult.Supported)
            {
                Assert.Equal(CleanVideoUrl, _site.Host.GetUrlById(_site.Host.GetIdFromUrl(url)));
            }
        }

        [Fact]
        public async Task ReadsVideoInfoFromTheWatchPage()
        {
            var info = await _site.Host.GetSourceMediaInfoAsync("https://youtu.be/vid00000001");

            Assert.Equal(
                ("Test Video", TimeSpan.FromSeconds(125), "Tester", "https://i3.ytimg.com/vi/vid00000001/mqdefault.jpg"),
                (info.Title, info.Duration, info.AuthorName, info.ThumbnailUrl));
            // The client version read from the page is stored in the registry under
            // YoutubeClientVersion.
            Assert.Equal("2.20250101.00.00", _site.Registry.Values["YoutubeClientVersion"]);
        }

        /// <summary>
        /// The backend has no decoder for this video, so the signature function is taken from the
        /// player script; n is decoded with the player script's n function.
        /// </summary>
        [Theory]
        [InlineData(1080, ConversionFormat.Mp4, "id=137&n=cba&sig=2abcd", "id=140&n=cba")]
        [InlineData(480, ConversionFormat.Mp4, "id=18&n=cba", null)]
        [InlineData(480, ConversionFormat.Mp3, null, "id=140&n=cba")]
        public async Task GivesDecipheredLinksOfThePickedStreams(int resolution, ConversionFormat format, string video, string audio)
        {
            var links = await _site.Host.GetDownloadMediaInfoAsync("https://www.youtube.com/watch?v=vid00000001", resolution, 128, format);

            // A null expected value means the stream is absent; ?. turns that into null.
            Assert.Equal(video == null ? null : "http://www.youtube.com/videoplayback?" + video, links.VideoStream?.DownloadUrl);
            Assert.Equal(audio == null ? null : "http://www.youtube.com/videoplayback?" + audio, links.AudioStream?.DownloadUrl);
        }

        [Fact]
        public async Task UnplayablePageFallsBackToThePlayerApiWithThePageKey()
        {
            // The page's error message is kept in the info, while the links come from the player
            // API.
            var info = await _site.MediaInfoProvider.GetMediaInfoAsync("vid00000002");
            var links = await _site.MediaInfoProvider.GetDownloadInfosAsync("vid00000002", "http://www.youtube.com/watch?v=vid00000002");

            Assert.Equal("Sign in to confirm your age", info.ErrorMessage);
            Assert.Equal("http://www.youtube.com/videoplayback?id=android18", Assert.Single(links).DownloadUrl);
        }

        [Theory]
        [InlineData("good0000001", "http://x/v?a=1&sig=12abcd", null)]
        [InlineData("bad00000001", null, "videoId=bad00000001&decoderHash=hash-bad")]
        public async Task BackendScriptsAreTriedInTurnAndAFailedSetIsReported(string videoId, string url, string report)
        {
            // The deciphered signature replaces {0} in the URL.
            var result = await _site.Decipherer.TryCorrectSignatureAsync("dcba21", videoId, "http://x/v?a=1&sig={0}");

            Assert.Equal(url, result.IsFaulted ? null : result.Value);
            // A failed set is reported by one DELETE whose body names the video and decoder hash;
            // none is sent for the good video. SingleOrDefault throws if more than one is sent.
            Assert.Equal(report, _site.Server.Requests.Where(r => r.Method == "DELETE").Select(r => r.Body).SingleOrDefault());
        }

        [Fact]
        public async Task ListsAPlaylistWithItsContinuationPage()
        {
            var playlist = await _site.PlaylistProvider.GetYouTubePlaylistAsync("PLtest0000001");

            // The header count (1204) is the page's own figure, not the three tracks listed.
            Assert.Equal(("My List", 1204), (playlist.Title, playlist.HeaderTrackCount));
            Assert.Equal(new[] { "vid00000001", "vid00000002", "vid00000003" }, playlist.TrackList.Select(t => t.Id));
            // The continuation token goes in the only POST; Single throws if there is none or more
            // than one.
            Assert.Contains("ptok", _site.Server.Requests.Single(r => r.Method == "POST").Body);
        }

        [Fact]
        public async Task AnErrorPageForTheContinuationIsRetriedAndTheFirstPageKept()
        {
            var playlist = await _site.PlaylistProvider.GetYouTubePlaylistAsync("PLbroken00001");

            Assert.Equal(new[] { "vid00000001", "vid00000002" }, playlist.TrackList.Select(t => t.Id));
            // Continuation requests are POSTs; exactly six are made, and the first page's two
            // tracks are still returned.
            Assert.Equal(6, _site.Server.Requests.Count(r => r.Method == "POST"));
        }

        [Fact]
        public void QueryParserKeepsTheFirstOfARepeatedNameAndEqualsSignsInAValue()
        {
            // Pairs split at the first '=', so "AbC%3D%3D=" decodes to "AbC==="; empty pairs are
            // skipped, and the first sp wins.
            var query = new Brilenex.MediaSources.YouTube.Parsers.YouTubeQueryParser().ParseQueryString("?s=AbC%3D%3D=&&sp=sig&&sp=other&url=http%3A%2F%2Fx");

            Assert.Equal(("AbC===", "sig", "http://x"), (query["s"], query["sp"], query["url"]));
        }

        [Fact]
        public async Task ListsTheChannelsPlaylists()
        {
            var urls = await _site.PlaylistProvider.GetPlayListsFromPage("https://www.youtube.com/channel/UCtestchannel01");

            // Order is kept: the shelf entry stays a watch URL with its list, and the others are
            // playlist URLs.
            Assert.Equal(
                new[]
                {
                    "https://www.youtube.com/watch?v=vid00000001&list=PLshelf000001",
                    "https://www.youtube.com/playlist?list=PLvideos00001",
                    "https://www.youtube.com/playlist?list=PLgrid0000001"
                },
                urls);
        }

        [Fact]
        public async Task ResolvesAHandleAndReadsTheChannelTitle()
        {
            Assert.Equal("https://www.youtube.com/channel/UCtestchannel01", await _site.Host.GetRedirectedUrlAsync("https://www.youtube.com/@tester"));
            Assert.Equal("Test Channel", await _site.ChannelProvider.GetChannelTitleAsync("UCtestchannel01", "https://www.youtube.com/channel/UCtestchannel01"));
        }

        [Fact]
        public async Task SearchesAndLoadsTheNextPage()
        {
            var first = await _site.SearchProvider.GetSearchResultAsync("cats");
            // NextLinkData from the first page fetches the second; the last page has none.
            var next = await _site.SearchProvider.GetSearchNextResultAsync(first.NextLinkData);

            Assert.Equal(
                new[] { "vid00000001 VideoUrl", "PLtest0000001 PlaylistUrl", "UCtestchannel01 ChannelUrl" },
                first.Items.Select(i => i.Id + " " + i.UrlCheckResult));
            Assert.Equal("vid00000003", Assert.Single(next.Items).Id);
            Assert.Null(next.NextLinkData);
        }
    }
}
