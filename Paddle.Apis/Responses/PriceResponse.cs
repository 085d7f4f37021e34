/*
 * Holds the country the prices apply to and one entry per product; missing fields stay null.
 */
using Newtonsoft.Json;

namespace Paddle.Apis.Responses
{
    [JsonObject]
    public class PriceResponse
    {
        [JsonProperty (PropertyName = "customer_country")]
        public string CustomerCountry { get; set; }

        [JsonProperty ("products")]
        public ProductsResponse[] Products { get; set; } 
    }
}
