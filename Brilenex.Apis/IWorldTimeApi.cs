/*
 * Tries to get the current UTC time, and the TryResult wrapper lets callers detect a failed
 * lookup.
 */
using Brilenex.Apis.Responses;
using Brilenex.Framework;
using System.Threading;
using System.Threading.Tasks;

namespace Brilenex.Apis
{
    public interface IWorldTimeApi
    {
        Task<TryResult<WorldTimeApiResponse>> TryGetUtcTimeAsync(CancellationToken cancellationToken = default);
    }
}
