/*
 * Passes a video URL and cancellation token unchanged to the video check API and wraps its
 * response in a TryResult. Any exception thrown by the call becomes a faulted result instead.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Apis;
using Brilenex.Apis.Responses;
using Brilenex.Framework;
using Brilenex.Framework.Extensions;
using JetBrains.Annotations;

namespace Brilenex.Providers
{
    [UsedImplicitly]
    public class VideoCheckProvider : IVideoCheckProvider
    {
        private readonly IVideoCheckApi _videoCheckApi;

        public VideoCheckProvider(IVideoCheckApi videoCheckApi)
        {
            _videoCheckApi = videoCheckApi;
        }

        public async Task<TryResult<VideoCheckResponse>> VideoIsBannedAsync(string url, CancellationToken cancellationToken = default)
        {
            try
            {
                var response = await _videoCheckApi.VideoIsBannedAsync(url, cancellationToken).ConfigureAwait(false);
                return new TryResult<VideoCheckResponse>(response);
            }
            catch (Exception ex)
            {
                // Cancellation is caught here too, so callers get a faulted result rather than an
                // OperationCanceledException.
                return ex.ToFailedTryResult();
            }
        }
    }
}
