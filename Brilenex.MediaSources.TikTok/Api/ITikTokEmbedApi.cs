#nullable enable
using Brilenex.Framework;
using Brilenex.MediaSources.TikTok.Api.Response;
using Tiny.RestClient;
using System.Threading;
using System.Threading.Tasks;

namespace Brilenex.MediaSources.TikTok.Api
{
    public interface ITikTokEmbedApi
    {
        /// <summary>
        /// Resolve information about video by URL with video
        /// </summary>
        Task<EmbedResponse> GetEmbedInfoAsync(string url, CancellationToken cancellationToken = default);
    }
}
