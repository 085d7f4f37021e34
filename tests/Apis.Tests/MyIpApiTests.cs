using System.Net.Http;
using System.Threading.Tasks;
using Brilenex.Apis;
using Brilenex.Providers;
using TestSupport;
using Xunit;

namespace Apis.Tests
{
    /// <summary>MyIpApi has a fixed https URL: it is reached through https_proxy, so it runs with the other proxy tests.</summary>
    [Collection("http_proxy")]
    public class MyIpApiTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture _f;

        public MyIpApiTests(ServerFixture fixture) => _f = fixture;

        [Theory]
        [InlineData("\"cc\":\"DE\"", "DE")]
        [InlineData("\"cc\":\"Germany\"", null)]
        [InlineData("\"country\":\"Germany\"", null)]
        public async Task CountryFallsBackToMyIpWhenBackendFails(string field, string expected)
        {
            // routes.json sends the fixed https URL to myip.json on the fixture server.
            _f.Write("routes.json", "{\"https://api.myip.com/\": \"myip.json\"}");
            _f.Write("myip.json", "{\"ip\":\"192.0.2.1\"," + field + "}");
            // The "missing/" base makes the backend call fail, which forces the fallback to
            // MyIpApi.
            var failingApi = new BrilenexApiClient(new HttpClient(), "1.0", _f.Server.BaseUrl + "missing/", 10);
            using (new HttpsProxy(_f.Server))
            {
                var provider = new ClientCountryProvider(failingApi.CountryCodeApi, new MyIpApi(), new ProviderTests.FakeClock());

                var result = await provider.GetCountryCodeAsync();

                // Only a cc field counts, and only with a two-letter code. A country name, or a
                // country field, leaves the result faulted with a null value.
                Assert.Equal(expected == null, result.IsFaulted);
                Assert.Equal(expected, result.Value);
                Assert.Equal("api.myip.com", _f.Last("/").Host);
            }
        }
    }
}
