using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xunit;

namespace Apis.Tests
{
    public class StandInServerTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture _f;
        private readonly HttpClient _http = new HttpClient();

        public StandInServerTests(ServerFixture fixture) => _f = fixture;

        [Fact]
        public async Task ServesFileWholeAndByRange()
        {
            _f.Write("media/clip.bin", "0123456789");
            var url = _f.Server.BaseUrl + "media/clip.bin";

            Assert.Equal("0123456789", await _http.GetStringAsync(url));
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            request.Headers.Range = new RangeHeaderValue(4, 6);
            var part = await _http.SendAsync(request);
            Assert.Equal(HttpStatusCode.PartialContent, part.StatusCode);
            Assert.Equal("456", await part.Content.ReadAsStringAsync());
            Assert.Equal(HttpStatusCode.NotFound, (await _http.GetAsync(_f.Server.BaseUrl + "media/none.bin")).StatusCode);
        }

        [Fact]
        public async Task RecordsPostAndAnswersFromRoutes()
        {
            _f.Write("routes.json", "{\"POST /events?kind=a\":{\"file\":\"ok.json\",\"status\":201}}");
            _f.Write("ok.json", "{\"ok\":true}");

            var response = await _http.PostAsync(_f.Server.BaseUrl + "events?kind=a", new FormUrlEncodedContent(new Dictionary<string, string> { ["x"] = "1 2" }));

            Assert.Equal(HttpStatusCode.Created, response.StatusCode);
            Assert.Equal("{\"ok\":true}", await response.Content.ReadAsStringAsync());
            var recorded = _f.Last("/events");
            Assert.Equal("kind=a", recorded.Query);
            Assert.Equal("x=1+2", recorded.Body);
        }

        [Fact]
        public async Task RefusesLicenceWhateverTheFolderHolds()
        {
            _f.Write("license/getStatusByDeviceGuid", "{\"isActive\":true}");

            Assert.Equal("{\"isActive\":false}", await _http.GetStringAsync(_f.Server.BaseUrl + "license/getStatusByDeviceGuid?deviceGuid=g"));
        }
    }
}
