/*
 * Maps one product's entry in the prices reply: its id, title and currency, a flag about tax, and
 * two amount sets, price and list_price, that share one shape.
 */
using Newtonsoft.Json;

namespace Paddle.Apis.Responses
{
    [JsonObject]
    public class ProductsResponse
    {
        [JsonProperty("product_id")]
        public string ProductId { get; set; }
        [JsonProperty ("product_title")]
        public string ProductTitle { get; set; }
        [JsonProperty ("currency")]
        public string Currency { get; set; }
        /// <summary>
        /// Reads as false when the field is absent.
        /// </summary>
        [JsonProperty ("vendor_set_prices_included_tax")]
        public bool VendorSetPricesIncludedTax { get; set; }
        [JsonProperty ("price")]
        public PriceItemResponse Price { get; set; }
        [JsonProperty ("list_price")]
        public PriceItemResponse ListPrice { get; set; }
    }
}
