/*
 * Maps a product's details from JSON: text fields such as name, type, parent id, image, vendor
 * name and payment URL, plus four maps of numbers keyed by string. Any field absent from the reply
 * stays null.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Paddle.Apis.Responses.V3
{
    [JsonObject]
    public class ProductResponse
    {
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        [JsonProperty(PropertyName = "parent_product_id")]
        public string ParentProductId { get; set; }

        [JsonProperty(PropertyName = "image")]
        public string Image { get; set; }

        /// <summary>
        /// Each key is a property name of the JSON object and each value is read as a double.
        /// </summary>
        [JsonProperty(PropertyName = "current_prices")]
        public IReadOnlyDictionary<string, double> CurrentPrices { get; set; }

        [JsonProperty(PropertyName = "checkout_secret_key")]
        public string CheckoutSecretKey { get; set; }

        [JsonProperty(PropertyName = "base_prices")]
        public IReadOnlyDictionary<string, double> BasePrices { get; set; }

        /// <summary>
        /// Holds discounts as percentages, while DiscountValue below holds them as amounts, both in
        /// the same keyed form.
        /// </summary>
        [JsonProperty(PropertyName = "discount_percentage")]
        public IReadOnlyDictionary<string, double> DiscountPercentage { get; set; }

        [JsonProperty(PropertyName = "discount_value")]
        public IReadOnlyDictionary<string, double> DiscountValue { get; set; }

        [JsonProperty(PropertyName = "vendor_name")]
        public string VendorName { get; set; }

        [JsonProperty(PropertyName = "payment_url")]
        public string PaymentUrl { get; set; }
    }
}
