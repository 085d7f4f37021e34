/*
 * Builds one REST client rooted at the site address, wraps it in the embed API, and exposes that
 * API for the life of this instance.
 */
#nullable enable
using Tiny.RestClient;
using System.Net.Http;

namespace Brilenex.MediaSources.TikTok.Api
{
    public class TikTokApiClient : ITikTokApiClient
    {
        private const string EmbedBaseApiUrl = "https://www.tiktok.com/";

        public ITikTokEmbedApi TikTokEmbedApi { get; }

        public TikTokApiClient()
        {
            var embedClient = new TinyRestClient(new HttpClient(), EmbedBaseApiUrl);
            TikTokEmbedApi = new TikTokEmbedApi(embedClient);
        }
    }
}
