/*
 * Works out amounts through two backend routes: one turns an amount in a named currency into US
 * dollars, and the other returns what remains of an amount after the server's deduction. Both send
 * amount as a query parameter and read the result from GetAmountResponse.Amount.
 */
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Apis.Abstract;
using Brilenex.Apis.Responses;
using Tiny.RestClient;

namespace Brilenex.Apis
{
    public class MoneyApi : ApiBase, IMoneyApi
    {
        private const string GetUsdRoute = "money/getUsdCurrency";
        private const string GetAmountAfterDeductionRoute = "money/getAmountAfterDeduction";

        public MoneyApi(TinyRestClient client) : base(client)
        {
        }

        /// <summary>
        /// Example: amount 10 with currency "EUR" asks the backend for the dollar value of 10 EUR.
        /// </summary>
        public Task<GetAmountResponse> GetUsdAsync(double amount, string currency, CancellationToken cancellationToken = default)
            => Client.GetRequest(GetUsdRoute)
                     .AddQueryParameter("amount", amount)
                     .AddQueryParameter("currency", currency).ExecuteAsync<GetAmountResponse>(cancellationToken);

        public Task<GetAmountResponse> GetAmountAfterDeduction(double amount, CancellationToken cancellationToken = default)
            => Client.GetRequest(GetAmountAfterDeductionRoute)
                     .AddQueryParameter("amount", amount).ExecuteAsync<GetAmountResponse>(cancellationToken);
    }
}
