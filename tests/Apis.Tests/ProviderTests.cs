using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Brilenex.Apis;
using Brilenex.Framework;
using Brilenex.Providers;
using Xunit;

namespace Apis.Tests
{
    /// <summary>
    /// The fixture, and with it the server's request log, is shared by every test in this class, so
    /// the counts below stay exact only while no other test here calls /user/country.
    /// </summary>
    public class ProviderTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture _f;
        private readonly BrilenexApiClient _api;

        public ProviderTests(ServerFixture fixture)
        {
            _f = fixture;
            _api = new BrilenexApiClient(new HttpClient(), "1.0", _f.Server.BaseUrl, 10);
        }

        [Fact]
        public async Task CountryComesFromBackendAndIsKeptThirtySeconds()
        {
            _f.Write("user/country", "{\"code\":\"FR\"}");
            var clock = new FakeClock();
            var provider = new ClientCountryProvider(_api.CountryCodeApi, null, clock);

            Assert.Equal("FR", (await provider.GetCountryCodeAsync()).Value);
            // 29 seconds is still inside the thirty-second window, so the second call is answered
            // from memory and only one request reaches the server.
            clock.Now += TimeSpan.FromSeconds(29);
            Assert.Equal("FR", (await provider.GetCountryCodeAsync()).Value);
            Assert.Single(_f.Server.Requests, r => r.Path == "/user/country");
            // Now 31 seconds have passed since the first fetch, so the window has run out and the
            // next call asks the server again.
            clock.Now += TimeSpan.FromSeconds(2);
            await provider.GetCountryCodeAsync();
            Assert.Equal(2, _f.Server.Requests.Count(r => r.Path == "/user/country"));
        }

        [Fact]
        public async Task VideoCheckAndOffersTurnServerFailuresIntoFailedResults()
        {
            _f.Write("admin/isBanned", "{\"isBanned\":true}");
            _f.Write("user/getOffers", "{\"country\":\"US\",\"offers\":[]}");
            // No answers are written under "missing/", so every call through this client fails.
            var broken = new BrilenexApiClient(new HttpClient(), "1.0", _f.Server.BaseUrl + "missing/", 10);

            Assert.True((await new VideoCheckProvider(_api.VideoCheckApi).VideoIsBannedAsync("https://www.youtube.com/watch?v=a")).Value.IsBanned);
            Assert.True((await new VideoCheckProvider(broken.VideoCheckApi).VideoIsBannedAsync("https://www.youtube.com/watch?v=a")).IsFaulted);
            Assert.Equal("US", (await new ClientOfferProvider(_api.OfferApi).GetOffersAsync()).Value.CountryCode);
            Assert.True((await new ClientOfferProvider(broken.OfferApi).GetOffersAsync()).IsFaulted);
        }

        /// <summary>
        /// UtcNow returns Now, so moving Now moves both clocks.
        /// </summary>
        internal sealed class FakeClock : IClock
        {
            public DateTime Now { get; set; } = new DateTime(2024, 1, 1, 12, 0, 0);

            public DateTime UtcNow => Now;
        }
    }
}
