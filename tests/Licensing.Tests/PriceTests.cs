using System.Linq;
using System.Threading.Tasks;
using Brilenex.InApps.Paddle.Models.Enums;
using Xunit;

namespace Licensing.Tests
{
    public class PriceTests
    {
        private static readonly SubscriptionType[] MonthAndYear = { SubscriptionType.OneMonth, SubscriptionType.Year };

        [Fact]
        public async Task Prices_ComeInLocalCurrencyFromOneRequestAndThenFromTheCache()
        {
            using var rig = new Rig();
            // An inactive experiment keeps the default group's products.
            rig.Serve("experiment/byId", "{\"isActive\":false}");
            // The product at index i is priced at gross 10.5 + i and net 8.5 + i, so 622990 costs
            // 10.5 and 629767 costs 13.5.
            var ids = new[] { "622990", "634650", "629766", "629767", "597610", "638397", "629769", "522051" };
            rig.Serve("paddle/v2/prices", "{\"success\":true,\"response\":{\"customer_country\":\"DE\",\"products\":[" + string.Join(",", ids.Select((id, i) =>
                "{\"product_id\":\"" + id + "\",\"currency\":\"EUR\",\"price\":{\"gross\":" + (10 + i) + ".5,\"net\":" + (8 + i) + ".5,\"tax\":2}}")) + "]}}");
            var prices = rig.Prices();

            var first = await prices.GetSubscriptionPriceAsync(MonthAndYear, "DE");
            // The second call has no country and must be served from the first answer's cache.
            var second = await prices.GetSubscriptionPriceAsync(new[] { SubscriptionType.Infinite });

            Assert.Equal(new[] { (SubscriptionType.OneMonth, 10.5, 8.5), (SubscriptionType.Year, 13.5, 11.5) },
                first.Select(p => (p.ProductType, p.Price, p.PriceNet)).OrderBy(p => p.ProductType));
            Assert.All(first, p => Assert.Equal(("€", "EUR"), (p.Currency, p.CurrencyCode)));
            // Infinite is 597610, index 4, so 10 + 4 + 0.5 = 14.5.
            Assert.Equal(14.5, second.Single().Price);
            // All eight ids go in one request, comma-joined and encoded as "%2C".
            Assert.Equal("product_ids=" + string.Join("%2C", ids) + "&customer_country=DE", rig.Requests("/paddle/v2/prices").Single().Query);
        }

        [Fact]
        public async Task Prices_OfTheTestGroupGiveTheSharedMonthPriceToBothMonthPlans()
        {
            using var rig = new Rig();
            // The user is in B, whose month product 638397 is the only one priced.
            rig.Serve("experiment/byId", Rig.Experiment("b", "a"));
            rig.Serve("paddle/v2/prices", "{\"success\":true,\"response\":{\"products\":[{\"product_id\":\"638397\",\"currency\":\"USD\",\"price\":{\"gross\":9.5,\"net\":8}}]}}");

            var prices = await rig.Prices().GetSubscriptionPriceAsync(new[] { SubscriptionType.OneMonth, SubscriptionType.OneMonth905 });

            Assert.Equal(new[] { (SubscriptionType.OneMonth, 9.5), (SubscriptionType.OneMonth905, 9.5) },
                prices.Select(p => (p.ProductType, p.Price)).OrderBy(p => p.ProductType));
        }

        [Theory]
        [InlineData("a", "b", "622990", 7.99, 22.99)]
        [InlineData("b", "a", "638397", 9.99, 22.99)]
        public async Task Prices_FallBackToTheUsdPricesOfTheUsersGroup(string first, string second, string monthId, double month, double year)
        {
            using var rig = new Rig();
            rig.Serve("experiment/byId", Rig.Experiment(first, second));
            // A failed answer makes the provider use fixed USD prices: the month price is 7.99 in
            // A and 9.99 in B, and the year price is 22.99 in both.
            rig.Serve("paddle/v2/prices", "{\"success\":false}");

            var prices = await rig.Prices().GetSubscriptionPriceAsync(MonthAndYear);

            Assert.Equal(new[] { ("USD", month), ("USD", year) }, prices.Select(p => (p.CurrencyCode, p.Price)));
            // The group's month product is listed first in the request.
            Assert.StartsWith("product_ids=" + monthId + "%2C", rig.Requests("/paddle/v2/prices").Single().Query);
        }
    }
}
