/*
 * Adapts the embed API to a result-style call: the request is awaited, and a reply is wrapped as a
 * TryResult value. Any exception, cancellation included, becomes a faulted TryResult instead of
 * propagating. TikTokHost relies on this and turns a faulted result into an empty link.
 */
#nullable enable
using Brilenex.Framework;
using Brilenex.Framework.Extensions;
using Brilenex.MediaSources.TikTok.Api;
using Brilenex.MediaSources.TikTok.Api.Response;
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Brilenex.MediaSources.TikTok
{
    public class TikTokProvider: ITikTokProvider
    {
        private readonly ITikTokEmbedApi _tikTokEmbedApi;

        public TikTokProvider(ITikTokEmbedApi tikTokEmbedApi)
        {
            _tikTokEmbedApi = tikTokEmbedApi;
        }


        public async Task<TryResult<EmbedResponse>> GetEmbedInfoAsync(string url, CancellationToken cancellationToken = default)
        {
            try
            {
                var result = await _tikTokEmbedApi.GetEmbedInfoAsync(url, cancellationToken).ConfigureAwait(false);

                return new TryResult<EmbedResponse>(result);
            }
            catch (Exception e)
            {
                return new TryResult<EmbedResponse>(e);
            }
        }
    }
}
