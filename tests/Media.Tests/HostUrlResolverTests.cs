using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Convert.Models;
using Brilenex.MediaSources;
using Brilenex.MediaSources.Dailymotion;
using Brilenex.MediaSources.Enums;
using Brilenex.MediaSources.Facebook;
using Brilenex.MediaSources.HttpProvider;
using Brilenex.MediaSources.Instagram;
using Brilenex.MediaSources.Models;
using Brilenex.MediaSources.TikTok;
using Brilenex.MediaSources.Vimeo;
using Xunit;

namespace Media.Tests
{
    public class HostUrlResolverTests
    {
        /// <summary>
        /// The real hosts' CheckUrl (offline), behind a YouTube-like fake that turns everything but
        /// its playlists down with NotSupported: each host is asked in turn, and the first whose
        /// result is not a rejection wins, redirect links included.
        /// </summary>
        [Theory]
        [InlineData("https://www.youtube.com/playlist?list=PL0123456789", MediaSourceHostType.YouTube)]
        [InlineData("https://www.instagram.com/p/Cabc123/", MediaSourceHostType.Instagram)]
        [InlineData("https://www.tiktok.com/@some.user/video/7012345678901234567", MediaSourceHostType.TikTok)]
        [InlineData("https://vm.tiktok.com/ZMabcdefg1/", MediaSourceHostType.TikTok)]
        [InlineData("https://www.dailymotion.com/video/x7abcde", MediaSourceHostType.Dailymotion)]
        [InlineData("https://www.facebook.com/someone/videos/1234567890/", MediaSourceHostType.Facebook)]
        [InlineData("https://fb.watch/abcdefghi1/", MediaSourceHostType.Facebook)]
        [InlineData("https://vimeo.com/123456789", MediaSourceHostType.Video)]
        [InlineData("https://www.tiktok.com/@some.user", null)]
        [InlineData("https://example.com/video/1", null)]
        public void GetHostByUrl_PicksTheFirstHostThatHandlesTheUrl(string url, MediaSourceHostType? expected)
        {
            var cookies = new NoCookies();
            // The order matters because the first host that does not reject wins. The fake comes
            // first, so it is asked before every real host.
            var resolver = new HostUrlResolver(new IMediaSource[]
            {
                new FakeYouTubeHost(),
                new InstagramHost(null, cookies),
                new TikTokHost(null, null),
                new DailymotionHost(null, null, cookies),
                new FacebookHost(null, cookies),
                new VimeoHost(null)
            });

            var host = resolver.GetHostByUrl(url);

            Assert.Equal(expected, host?.HostType);
        }

        private sealed class FakeYouTubeHost : IMediaSource
        {
            public MediaSourceHostType HostType => MediaSourceHostType.YouTube;

            /// <summary>
            /// A plain substring match, so any URL containing "youtube.com/playlist" counts as a
            /// playlist.
            /// </summary>
            public MediaSourceUrlCheckResult CheckUrl(string url) => url.Contains("youtube.com/playlist")
                ? MediaSourceUrlCheckResult.IsPlaylist
                : MediaSourceUrlCheckResult.NotSupported;

            /// <summary>
            /// These throw, so any call beyond CheckUrl fails the test.
            /// </summary>
            public string GetIdFromUrl(string url) => throw new NotSupportedException();

            public string GetUrlById(string id) => throw new NotSupportedException();

            public string GetPlaylistUrlById(string id) => throw new NotSupportedException();

            public Task<SourceMediaInfo> GetSourceMediaInfoAsync(string url, CancellationToken cancellationToken = default)
                => throw new NotSupportedException();

            public Task<CombinedDownloadMediaInfo> GetDownloadMediaInfoAsync(string url, int resolution, int audioBitrate,
                ConversionFormat format, CancellationToken cancellationToken = default) => throw new NotSupportedException();

            public Task<string> GetRedirectedUrlAsync(string url, CancellationToken cancellationToken = default)
                => throw new NotSupportedException();
        }

        private sealed class NoCookies : ICookieProvider
        {
            /// <summary>
            /// Subscriptions are ignored, and the event is never raised.
            /// </summary>
            public event EventHandler CookieCollectionChanged { add { } remove { } }

            public CookieCollection GetCookieCollection() => new CookieCollection();

            public bool IsContainCookiesWithDomain(string domain) => false;

            public string GetTempFilePathForCookiesByDomain(string domain) => null;
        }
    }
}
