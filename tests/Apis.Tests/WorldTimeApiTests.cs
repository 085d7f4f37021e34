using System.Threading.Tasks;
using Brilenex.Apis;
using TestSupport;
using Xunit;

namespace Apis.Tests
{
    [CollectionDefinition("http_proxy", DisableParallelization = true)]
    public class HttpProxyCollection
    {
    }

    /// <summary>
    /// WorldTimeApi has a fixed plain-http URL: it is reached through Mono's http_proxy, which applies to
    /// every HttpClient the process creates meanwhile, so it runs alone.
    /// </summary>
    [Collection("http_proxy")]
    public class WorldTimeApiTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture _f;

        public WorldTimeApiTests(ServerFixture fixture) => _f = fixture;

        [Fact]
        public async Task WorldTimeIsReadThroughHttpProxy()
        {
            _f.Write("worldtimeapi.org/api/timezone/Etc/UTC", "{\"utc_datetime\":\"2024-05-06T07:08:09.123+00:00\",\"unixtime\":1714979289}");
            using (new HttpsProxy(_f.Server))
            {
                var time = await new WorldTimeApi().TryGetUtcTimeAsync();

                Assert.False(time.IsFaulted, time.Exception?.ToString());
                Assert.Equal(1714979289, time.Value.UnixTime);
                Assert.Equal("worldtimeapi.org", _f.Last("/api/timezone/Etc/UTC").Host);
            }
        }
    }
}
