/*
 * Contract for fetching the current UTC time from the backend, cancellable by the caller.
 */
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Apis.Responses;

namespace Brilenex.Apis
{
    public interface IDateTimeApi
    {
        Task<DateResponse> GetDateTimeUtcAsync(CancellationToken cancellationToken = default);
    }
}
