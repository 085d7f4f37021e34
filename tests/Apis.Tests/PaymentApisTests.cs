using System.Net.Http;
using System.Threading.Tasks;
using FixerIO.Apis;
using Paddle.Apis;
using Xunit;

namespace Apis.Tests
{
    public class PaymentApisTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture _f;
        private readonly PaddleApiClient _paddle;

        public PaymentApisTests(ServerFixture fixture)
        {
            _f = fixture;
            // The v2 base ends in a slash and the v3 base does not. Both are expected to reach
            // /v2/prices and /v3/product/data.
            _paddle = new PaddleApiClient(new HttpClient(), _f.Server.BaseUrl + "v2/", _f.Server.BaseUrl + "v3");
        }

        [Theory]
        [InlineData("DE", "product_ids=622990%2C634650&customer_country=DE")]
        [InlineData(" ", "product_ids=622990%2C634650")]
        public async Task PriceLookupSendsIdsAndOptionalCountry(string country, string query)
        {
            _f.Write("v2/prices", "{\"success\":true,\"response\":{\"customer_country\":\"DE\",\"products\":[" +
                                  "{\"product_id\":\"622990\",\"currency\":\"EUR\",\"price\":{\"gross\":11.9,\"net\":10.0,\"tax\":1.9}}]}}");

            // The ids are joined by a comma, sent as %2C. A blank country drops customer_country
            // from the query.
            var prices = await _paddle.PriceApi.GetAsync(new[] { "622990", "634650" }, country);

            Assert.Equal(query, _f.Last("/v2/prices").Query);
            Assert.True(prices.Success);
            Assert.Equal("EUR", prices.Response.Products[0].Currency);
            Assert.Equal(11.9, prices.Response.Products[0].Price.Gross);
        }

        [Fact]
        public async Task ProductLookupPostsCredentialsAndId()
        {
            _f.Write("v3/product/data", "{\"success\":true,\"response\":{\"name\":\"Yearly\",\"current_prices\":{\"USD\":29.95}}}");

            var product = await _paddle.ProductApi.GetAsync("597610");

            var request = _f.Last("/v3/product/data");
            Assert.Equal("POST", request.Method);
            // The form body carries api_key and vendor_id ahead of product_id.
            Assert.Equal("api_key=YOUR_API_KEY&vendor_id=YOUR_VENDOR_ID&product_id=597610", request.Body);
            Assert.Equal("Yearly", product.Response.Name);
            Assert.Equal(29.95, product.Response.CurrentPrices["USD"]);
        }

        [Fact]
        public async Task CurrencyConversionSendsUpperCaseCodesAndReadsResult()
        {
            _f.Write("fixer/convert", "{\"success\":true,\"query\":{\"from\":\"USD\",\"to\":\"EUR\",\"amount\":12.5}," +
                                      "\"info\":{\"timestamp\":1519328414,\"rate\":0.8},\"date\":\"2018-02-22\",\"result\":10.0}");

            // Lower-case codes are expected to go out upper-case, after access_key.
            var converted = await new FixerIOApiClient(new HttpClient(), _f.Server.BaseUrl + "fixer/").ConvertApi.ConvertAsync("usd", "eur", 12.5);

            Assert.Equal("access_key=YOUR_API_KEY&from=USD&to=EUR&amount=12.5", _f.Last("/fixer/convert").Query);
            Assert.Equal(10.0, converted.Result);
            Assert.Equal(new System.DateTime(2018, 2, 22), converted.Date);
            // TimeStamp is read as Unix seconds: 1519328414 falls in February 2018. Date comes
            // from the separate "date" field.
            Assert.Equal(2018, converted.Info.TimeStamp.Year);
        }
    }
}
