/*
 * Sends GET requests for video embed information through the given REST client, passing the video
 * link as the "url" query parameter and deserializing the JSON reply into EmbedResponse.
 */
#nullable enable
using Brilenex.Framework;
using Brilenex.MediaSources.TikTok.Api.Response;
using Tiny.RestClient;
using System.Threading;
using System.Threading.Tasks;

namespace Brilenex.MediaSources.TikTok.Api
{
    public class TikTokEmbedApi : ITikTokEmbedApi
    {
        private readonly TinyRestClient _client;

        public TikTokEmbedApi(TinyRestClient client)
        {
            SecurityProtocolHelper.Setup();

            _client = client;
        }


        public async Task<EmbedResponse> GetEmbedInfoAsync(string url, CancellationToken cancellationToken = default)
        {
            // Request errors are not caught here; TikTokProvider turns them into a faulted result.
            return await _client.GetRequest("oembed")
                .AddQueryParameter("url", url)
                .ExecuteAsync<EmbedResponse>(cancellationToken)
                .ConfigureAwait(false);
        }
    }
}
