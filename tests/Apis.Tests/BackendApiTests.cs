using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Brilenex.Apis;
using Brilenextool.Apis;
using Xunit;

namespace Apis.Tests
{
    public class BackendApiTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture _f;
        private readonly BrilenexApiClient _api;

        public BackendApiTests(ServerFixture fixture)
        {
            _f = fixture;
            // Every endpoint is served by the fixture server. The version passed here is expected
            // back in the User-Agent header.
            _api = new BrilenexApiClient(new HttpClient(), "1.2.3", _f.Server.BaseUrl, 10);
        }

        [Fact]
        public async Task ReadsCountryExperimentAndServerTime()
        {
            // The tests rely on Write setting the body the fixture serves at that path.
            _f.Write("user/country", "{\"code\":\"FR\"}");
            // Data is a JSON string holding JSON. It is expected back as the unescaped text, not
            // parsed.
            _f.Write("experiment/byId", "{\"isActive\":true,\"data\":\"{\\\"Groups\\\":[]}\"}");
            _f.Write("time/getUtc", "{\"time\":\"2024-05-06T07:08:09Z\"}");

            Assert.Equal("FR", (await _api.CountryCodeApi.GetAsync()).Code);
            var experiment = await _api.ExperimentApi.GetAsync("ab_test_747");
            Assert.True(experiment.IsActive);
            Assert.Equal("{\"Groups\":[]}", experiment.Data);
            // DateTime equality compares ticks only, so a UTC-kind value equals this
            // unspecified-kind one.
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), (await _api.DateTimeApi.GetDateTimeUtcAsync()).Date);

            Assert.Equal("testId=ab_test_747", _f.Last("/experiment/byId").Query);
            Assert.Equal("YouTubeDownloaderWindowsRedesign 1.2.3", _f.Last("/user/country").Headers["User-Agent"]);
        }

        [Fact]
        public async Task UpdateCheckSendsAppAndVersion()
        {
            _f.Write("update/check", "{\"changes\":[{\"isCritical\":true,\"version\":\"2.0.0\",\"versionNumber\":200,\"downloadLinks\":[\"http://127.0.0.1/a.exe\"]}]}");

            var change = (await _api.UpdateApi.GetAsync("1.2.3")).Changes.Single();

            Assert.Equal("app=YouTubeDownloaderWindowsRedesign&currentVersion=1.2.3", _f.Last("/update/check").Query);
            Assert.True(change.IsCriticalVersion);
            Assert.Equal(200, change.VersionNumber);
            Assert.Equal("http://127.0.0.1/a.exe", change.Links.Single());
        }

        [Fact]
        public async Task DecipherGetsDecodersAndReportsFailureByDelete()
        {
            _f.Write("ytSigDecoder/getDecoders", "{\"decoders\":[{\"script\":\"var sv=1;\"}],\"latestHash\":\"h1\"}");
            // An empty answer counts as a reported failure. The quoted text written below counts
            // as a refusal and gives false.
            _f.Write("ytSigDecoder/decoderFailure", "");

            var decoders = await _api.DecipherApi.GetScriptsByVideoIdAsync("vid1");
            Assert.Equal("var sv=1;", decoders.Decoders.Single().Script);
            Assert.Equal("h1", decoders.LatestHash);
            Assert.Equal("videoId=vid1", _f.Last("/ytSigDecoder/getDecoders").Query);

            Assert.True(await _api.DecipherApi.SendDecoderFailureAsync("vid1", "h1"));
            var report = _f.Last("/ytSigDecoder/decoderFailure");
            // The failure report goes as a DELETE whose form body holds both values.
            Assert.Equal("DELETE", report.Method);
            Assert.Equal("videoId=vid1&decoderHash=h1", report.Body);

            _f.Write("ytSigDecoder/decoderFailure", "\"unknown hash\"");
            Assert.False(await _api.DecipherApi.SendDecoderFailureAsync("vid1", "h1"));
        }

        [Fact]
        public async Task OffersParsePriceTextInvariantOrNaN()
        {
            _f.Write("user/getOffers", "{\"country\":\"US\",\"offers\":[{\"name\":\"a\",\"price\":\"9.99\",\"offerScreenCode\":\"s1\"},{\"name\":\"b\",\"price\":\"free\"}]}");

            var offers = await _api.OfferApi.GetAsync();

            Assert.Equal("US", offers.CountryCode);
            // "9.99" must parse with the invariant culture. "free" gives NaN rather than an
            // exception.
            Assert.Equal(9.99, offers.Offers.First().Price);
            Assert.Equal("s1", offers.Offers.First().Code);
            Assert.True(double.IsNaN(offers.Offers.Last().Price));
        }

        [Fact]
        public async Task MoneyConversionsSendAmounts()
        {
            _f.Write("money/getUsdCurrency", "{\"amount\":13.5}");
            _f.Write("money/getAmountAfterDeduction", "{\"amount\":9.0}");

            Assert.Equal(13.5, (await _api.MoneyApi.GetUsdAsync(12.25, "EUR")).Amount);
            Assert.Equal(9.0, (await _api.MoneyApi.GetAmountAfterDeduction(10.5)).Amount);

            Assert.Equal("amount=12.25&currency=EUR", _f.Last("/money/getUsdCurrency").Query);
            // 10.5 is expected as "10.5", with no trailing zeros and a dot whatever the culture.
            Assert.Equal("amount=10.5", _f.Last("/money/getAmountAfterDeduction").Query);
        }

        [Fact]
        public async Task LicenceIsRefusedByBothLicenceClients()
        {
            // The server answers active, yet every check below must give false. The answer never
            // turns the licence on.
            _f.Write("license/getStatusByDeviceGuid", "{\"isActive\":true}");
            // This client takes the base URL without its trailing slash, and before the version.
            var licenceService = new BrilenextoolApiClient(new HttpClient(), _f.Server.BaseUrl.TrimEnd('/'), "1.2.3");

            Assert.False((await _api.LicenseApi.GetUserIsActiveAsync("device-1")).IsActive);
            Assert.False((await _api.LicenseApi.GetLicenseIsActiveAsync("device-1", "KEY-1")).IsActive);
            Assert.False((await licenceService.PaddleApi.GetUserIsActiveAsync("device-1")).IsActive);
            Assert.False((await licenceService.PaddleApi.GetLicenseIsActiveAsync("device-1", "KEY-1")).IsActive);

            Assert.Equal("deviceGuid=device-1", _f.Last("/license/getStatusByDeviceGuid").Query);
            // The activation request is still sent, with app, device and key in the form body,
            // though no body was written for it.
            Assert.Equal("app=YouTubeDownloaderWindowsRedesign&deviceGuid=device-1&licenseKey=KEY-1", _f.Last("/license/activateLicense").Body);
            Assert.Equal("YouTubeDownloaderWindowsRedesign 1.2.3", _f.Last("/license/activateLicense").Headers["User-Agent"]);
        }

        [Fact]
        public async Task JsExecutePostsScriptAndReturnsRawText()
        {
            _f.Write("utils/executeJsCode", "abc-123");

            Assert.Equal("abc-123", await _api.JsExecuteApi.ExecuteJsAsync("decodeNFunc('x')"));
            // Parentheses and quotes in the script are percent-encoded in the form body.
            Assert.Equal("script=decodeNFunc%28%27x%27%29", _f.Last("/utils/executeJsCode").Body);
        }

        [Fact]
        public async Task VideoCheckSendsTheLink()
        {
            _f.Write("admin/isBanned", "{\"isBanned\":true}");

            Assert.True((await _api.VideoCheckApi.VideoIsBannedAsync("https://www.youtube.com/watch?v=a&t=1")).IsBanned);
            // The whole link is escaped as one value, so its own ?, & and = do not split the
            // query.
            Assert.Equal("link=https%3A%2F%2Fwww.youtube.com%2Fwatch%3Fv%3Da%26t%3D1", _f.Last("/admin/isBanned").Query);
        }
    }
}
