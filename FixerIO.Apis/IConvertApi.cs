/*
 * Contract for the asynchronous currency conversion call that FixerIOApiClient exposes and
 * ConvertApi implements.
 */
using FixerIO.Apis.Responses;
using System.Threading;
using System.Threading.Tasks;

namespace FixerIO.Apis
{
    public interface IConvertApi
    {
        Task<ConvertResponse> ConvertAsync(string fromCurrency, string toCurrency, double amount, CancellationToken cancellationToken = default);
    }
}
