using System.Threading.Tasks;
using Brilenex.MediaSources.Enums;
using Xunit;
using static Brilenex.MediaSources.Enums.MediaSourceUrlCheckResult;

namespace Hosts.Tests
{
    public class LinkTests
    {
        /// <summary>
        /// Each host answers with its own members of the enum. Instagram accepts only /p/ posts.
        /// TikTok asks for a redirect on vm. and m. short links, though the m. form already carries
        /// the id. Dailymotion's id stops at the underscore. Facebook's fb.watch links need a
        /// redirect. Vimeo rejects channels and ondemand pages.
        /// </summary>
        [Theory]
        [InlineData("instagram", "https://www.instagram.com/p/BxYz12_a/", Supported, "BxYz12_a")]
        [InlineData("instagram", "https://www.instagram.com/reel/BxYz12_a/", Unsupported, null)]
        [InlineData("instagram", "https://www.instagram.com/someone/", Unsupported, null)]
        [InlineData("tiktok", "https://www.tiktok.com/@some.one/video/6900000000000000001?lang=en", Track, "6900000000000000001")]
        [InlineData("tiktok", "https://www.tiktok.com/@some.one", Unknown, null)]
        [InlineData("tiktok", "https://vm.tiktok.com/ZMabcdefg/", NeedRedirect, null)]
        [InlineData("tiktok", "https://m.tiktok.com/v/6900000000000000001.html", NeedRedirect, "6900000000000000001")]
        [InlineData("tiktok", "https://www.youtube.com/watch?v=abc", Unknown, null)]
        [InlineData("dailymotion", "https://www.dailymotion.com/video/x7tgad0_some-title", Ok, "x7tgad0")]
        [InlineData("dailymotion", "https://www.dailymotion.com/embed/video/x7tgad0", Ok, "x7tgad0")]
        [InlineData("dailymotion", "https://www.dailymotion.com/someone", NotValid, null)]
        [InlineData("facebook", "https://www.facebook.com/watch/?v=1234567890", Id, "1234567890")]
        [InlineData("facebook", "https://www.facebook.com/someone/videos/1234567890/", Id, "1234567890")]
        [InlineData("facebook", "https://fb.watch/abcdefghi/", RedirectUrl, null)]
        [InlineData("facebook", "https://www.facebook.com/someone", NotValid, null)]
        [InlineData("vimeo", "https://vimeo.com/76979871", OriginUrl, "76979871")]
        [InlineData("vimeo", "https://player.vimeo.com/video/76979871?h=abc", OriginUrl, "76979871")]
        [InlineData("vimeo", "https://vimeo.com/channels/staffpicks", Incorrect, null)]
        [InlineData("vimeo", "https://vimeo.com/ondemand/somefilm", Incorrect, null)]
        public void ClassifiesLinks(string host, string url, MediaSourceUrlCheckResult expected, string id)
        {
            using (var site = new Site())
            {
                var source = site.Host(host);
                Assert.Equal(expected, source.CheckUrl(url));
                // The id is checked only for rows that give one.
                if (id != null)
                {
                    Assert.Equal(id, source.GetIdFromUrl(url));
                }
            }
        }

        [Theory]
        [InlineData("tiktok", "vm.tiktok.com/ZMabcdefg/", "m.tiktok.com/v/6900000000000000001.html", "https://www.tiktok.com/@some.one/video/6900000000000000001")]
        [InlineData("tiktok", "vm.tiktok.com/ZMabcdefg/", "www.tiktok.com/@some.one", "{base}www.tiktok.com/@some.one")]
        [InlineData("facebook", "fb.watch/abcdefghi/", "www.facebook.com/watch/?v=1234567890", "{base}www.facebook.com/watch/?v=1234567890")]
        public async Task ResolvesShortLinks(string host, string shortLink, string target, string expected)
        {
            using (var site = new Site())
            {
                // The short link answers with a 302 to the target. Write replaces "{base}" with
                // the server's URL, so the redirect stays local.
                site.Write("routes.json", "{\"/" + shortLink + "\": {\"status\": 302, \"location\": \"{base}" + target + "\"}, \"/oembed\": \"oembed.json\"}");
                // For TikTok, a redirect that lands on a video gives a canonical www URL built
                // from this author_url and the id. A redirect that lands elsewhere is returned as
                // is.
                site.Write("oembed.json", "{\"version\": \"1.0\", \"author_url\": \"https://www.tiktok.com/@some.one/\", \"author_name\": \"some one\"}");

                var resolved = await site.Host(host).GetRedirectedUrlAsync(site.Url(shortLink));

                Assert.Equal(expected.Replace("{base}", site.Server.BaseUrl), resolved);
            }
        }
    }
}
