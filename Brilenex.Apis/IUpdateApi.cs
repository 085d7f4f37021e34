/*
 * Requests update information for the version given as a string.
 */
using Brilenex.Apis.Responses;
using System.Threading;
using System.Threading.Tasks;

namespace Brilenex.Apis
{
    public interface IUpdateApi
    {
        Task<UpdateResponse> GetAsync(string versionString, CancellationToken cancellationToken = default);
    }
}
