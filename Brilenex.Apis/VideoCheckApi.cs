/*
 * Asks the backend whether a video link is banned by sending the URL as the link query parameter
 * of admin/isBanned. The call uses the fast 3-second timeout instead of the shared default, and
 * the reply carries a single flag.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Apis.Abstract;
using Brilenex.Apis.Responses;
using Tiny.RestClient;

namespace Brilenex.Apis
{
    public class VideoCheckApi : ApiBase, IVideoCheckApi
    {
        private const string VideoIsBannedRoute = "admin/isBanned";

        public VideoCheckApi(TinyRestClient client) : base(client)
        {
        }

        public Task<VideoCheckResponse> VideoIsBannedAsync(string url, CancellationToken cancellationToken = default) =>
            Client.GetRequest(VideoIsBannedRoute)
                  .AddQueryParameter("link", url)
                  .WithTimeout(TimeSpan.FromSeconds(ConfigurationTokens.FastTimeoutSeconds))
                  .ExecuteAsync<VideoCheckResponse>(cancellationToken);
    }
}
