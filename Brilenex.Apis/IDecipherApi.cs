/*
 * Contract for fetching decoder scripts for a video and for reporting a failed script, which
 * resolves to a bool.
 */
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Apis.Responses;

namespace Brilenex.Apis
{
    public interface IDecipherApi
    {
        Task<DecipherResponse> GetScriptsByVideoIdAsync(string videoId, CancellationToken cancellationToken = default);

        Task<bool> SendDecoderFailureAsync(string videoId, string scriptHash, CancellationToken cancellationToken = default);
    }
}
