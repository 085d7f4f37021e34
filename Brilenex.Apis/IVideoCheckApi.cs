/*
 * Checks whether the video at a URL is banned and returns a VideoCheckResponse.
 */
using Brilenex.Apis.Responses;
using System.Threading;
using System.Threading.Tasks;

namespace Brilenex.Apis
{
    public interface IVideoCheckApi
    {
        Task<VideoCheckResponse> VideoIsBannedAsync(string url, CancellationToken cancellationToken = default);
    }
}
