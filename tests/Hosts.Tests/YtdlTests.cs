using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Brilenex.Apis;
using Brilenex.Framework.Versions;
using Brilenex.OperatingSystem.Info;
using Brilenex.OperatingSystem.IO;
using Brilenex.Ytdl;
using Brilenex.Ytdl.YtdlUpdater;
using Newtonsoft.Json;
using TestSupport;
using Xunit;

namespace Hosts.Tests
{
    public class YtdlTests
    {
        [Theory]
        [InlineData("https://www.dailymotion.com/video/x7tgad0", true, null)]
        [InlineData("https://www.dailymotion.com/video/x0other", true, "ERROR: Unsupported URL: https://www.dailymotion.com/video/x0other")]
        [InlineData("https://www.dailymotion.com/video/x7tgad0", false, "Ytdl binaries is missing")]
        public async Task YoutubeDlGivesTrackInfo(string url, bool installed, string error)
        {
            // Without the installed file the site has no youtube-dl binary, which the last case
            // expects to fail as "Ytdl binaries is missing".
            using (var site = installed ? new Site("youtube-dl.exe") : new Site())
            {
                // Only this page is served, so the other video URL comes back as unsupported.
                site.Media("https://www.dailymotion.com/video/x7tgad0", "clip.mp4", "http-360");

                var result = await site.Ytdl().Create(YtdlType.Ytdl).GetTrackInfoAsync(url);

                if (error != null)
                {
                    // Failures are returned in result.Exception, not thrown.
                    Assert.Contains(error, result.Exception.ToString());
                    return;
                }
                var track = result.Value.Single();
                var format = track.Formats.Single();
                // Duration is rounded before comparing, so only its whole seconds matter.
                Assert.Equal(("Clip one", "someone", 1.0), (track.Title, track.Uploader, Math.Round(track.Duration)));
                Assert.Equal(("http-360", site.Url("clip.mp4"), 640, 360, "mp4"), (format.Id, format.Url, format.Width, format.Height, format.Ext));
            }
        }

        [Fact]
        public async Task WrapperPassesTheUrlAsOneArgumentAndStopsACancelledQuery()
        {
            using (var site = new Site())
            {
                // The program records its arguments, one a line, and marks a second later that it ran to its end.
                var exe = Path.Combine(site.Bin, "youtube-dl.exe");
                File.WriteAllText(exe, "#!/bin/sh\nprintf '%s\\n' \"$@\" > \"$0.args\"\nsleep 1\ntouch \"$0.ended\"\n");
                // The script must be executable before Run starts it; waiting lets chmod finish
                // first.
                System.Diagnostics.Process.Start("chmod", $"755 \"{exe}\"").WaitForExit();
                var wrapper = (YtdlWrapper)site.Ytdl().Create(YtdlType.Ytdl);

                wrapper.Run("https://example.com/a b", "-f best");
                // The option string is split into separate arguments, and the URL comes after "--"
                // as a single argument despite its space.
                Assert.Equal(new[] { "-f", "best", "--", "https://example.com/a b" }, File.ReadAllLines(exe + ".args"));

                // Clear the marker left by Run so only the cancelled query could create it.
                File.Delete(exe + ".ended");
                // The token fires after 300 ms, well inside the script's 1 s sleep.
                var result = await wrapper.GetTrackInfoAsync("https://example.com/a", new System.Threading.CancellationTokenSource(300).Token);
                // 1.5 s is past the script's end, so a process left running would have touched the
                // marker by now.
                await Task.Delay(1500);

                Assert.IsAssignableFrom<OperationCanceledException>(result.Exception);
                Assert.False(File.Exists(exe + ".ended"));
            }
        }

        [Fact]
        public async Task UpdateServiceReplacesYoutubeDlWithANewerRelease()
        {
            using (var site = new Site("youtube-dl.exe"))
            {
                // The release asset: a file whose version resource (13.x) is newer than the installed stand-in's (none).
                var asset = typeof(JsonConvert).Assembly.Location;
                File.Copy(asset, Path.Combine(site.Www, "youtube-dl.exe"));
                // In the interpolated string "{{base}}" yields the literal "{base}", and the size
                // is the asset's real length.
                site.Write("api.github.com/repos/ytdl-org/youtube-dl/releases/latest", "{\"tag_name\":\"13.0.4\",\"assets\":[{\"name\":\"youtube-dl.exe\"," +
                    $"\"content_type\":\"application/octet-stream\",\"size\":{new FileInfo(asset).Length},\"browser_download_url\":\"{{base}}youtube-dl.exe\"}}]}}");
                var binaries = new YtdlBinariesProvider(new YtdlConfigurationProvider());
                var exe = binaries.GetFullPath(YtdlType.Ytdl);
                var service = new YtdlUpdateService(TimeSpan.FromHours(1), new YtdlUpdateChecker(new GitHubApi()), new VersionInfoBuilder(), binaries,
                    new FileProvider(), new FileVersionInfoProvider(), new WebClientProvider(), new YtdlConfigurationProvider());

                // While the proxy is up, api.github.com requests reach site.Server; the last
                // assertion checks one arrived with the v3 Accept header.
                using (new HttpsProxy(site.Server))
                {
                    await service.StartAutomaticCheckAsync();
                    // Poll up to 100 × 100 ms, about 10 s, until the exe exists at the asset's
                    // length and no ".tmp" file is left.
                    for (var i = 0; i < 100 && !(File.Exists(exe) && !File.Exists(exe + ".tmp") && new FileInfo(exe).Length == new FileInfo(asset).Length); i++)
                    {
                        await Task.Delay(100);
                    }
                }

                Assert.Equal(File.ReadAllBytes(asset), File.ReadAllBytes(exe));
                Assert.False(File.Exists(exe + ".tmp"));
                Assert.Contains(site.Server.Requests, r => r.Host == "api.github.com" && r.Headers["Accept"] == "application/vnd.github.v3+json");
            }
        }
    }
}
