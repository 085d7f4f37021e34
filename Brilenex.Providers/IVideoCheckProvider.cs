/*
 * Contract for asking whether the video at a URL is banned, with the check response returned as a
 * TryResult.
 */
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Apis.Responses;
using Brilenex.Framework;

namespace Brilenex.Providers
{
    public interface IVideoCheckProvider
    {
        Task<TryResult<VideoCheckResponse>> VideoIsBannedAsync(string url, CancellationToken cancellationToken = default);
    }
}
