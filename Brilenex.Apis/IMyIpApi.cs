/*
 * Looks up the caller's IP address and returns it as a MyIpApiResponse.
 */
using Brilenex.Apis.Responses;
using System.Threading;
using System.Threading.Tasks;

namespace Brilenex.Apis
{
    public interface IMyIpApi
    {
        Task<MyIpApiResponse> GetIpAsync(CancellationToken cancellationToken = default);
    }
}
