/*
 * Exposes the embed API object that callers use to request video information.
 */
#nullable enable
using Tiny.RestClient;
using System.Net.Http;

namespace Brilenex.MediaSources.TikTok.Api
{
    public interface ITikTokApiClient
    {
        ITikTokEmbedApi TikTokEmbedApi { get; }
    }
}
