/*
 * Looks up the caller's public IP address and country from an external lookup service, using its
 * own client with a 10-second default timeout. GetRequest is called with no route, so the GET
 * targets the base address itself.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Apis.Responses;
using Tiny.RestClient;

namespace Brilenex.Apis
{
    public class MyIpApi : IMyIpApi
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);
        private const string BaseLink = "https://api.myip.com/";

        private readonly TinyRestClient _client;

        public MyIpApi()
        {
            _client = new TinyRestClient(new HttpClient(), BaseLink);
            _client.Settings.DefaultTimeout = Timeout;
        }

        public Task<MyIpApiResponse> GetIpAsync(CancellationToken cancellationToken = default) =>
         _client.GetRequest().ExecuteAsync<MyIpApiResponse>(cancellationToken);
    }
}
