/*
 * Converts an amount in a given currency to US dollars, and gets the amount left after a
 * deduction.
 */
using Brilenex.Apis.Responses;
using System.Threading;
using System.Threading.Tasks;

namespace Brilenex.Apis
{
    public interface IMoneyApi
    {
        Task<GetAmountResponse> GetUsdAsync(double amount, string currency, CancellationToken cancellationToken = default);
        Task<GetAmountResponse> GetAmountAfterDeduction(double  amount, CancellationToken cancellationToken = default);
    }
}
