/*
 * Offer reply from the backend: a country code plus a collection of offers, each with a name, a
 * price, a screen code and a category.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;

namespace Brilenex.Apis.Responses
{
    /// <summary>
    /// OptIn limits JSON mapping to members marked with JsonProperty, so Price is never read from
    /// the reply and is only set through PriceText.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Offer
    {
        private string _priceText;

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("price")]
        public string PriceText
        {
            get => _priceText;
            set
            {
                _priceText = value;
                // Parses with the invariant culture, so "4.99" gives 4.99 on every machine. Text
                // that does not parse, including null or empty, gives NaN, so callers need
                // double.IsNaN before doing math with Price.
                Price = Double.TryParse(value,
                                        NumberStyles.Any,
                                        CultureInfo.InvariantCulture,
                                        out var parsedValue) ? parsedValue : Double.NaN;
            }
        }

        public double Price { get; private set; }

        [JsonProperty("offerScreenCode")]
        public string Code { get; set; }

        [JsonProperty("category")]
        public string Category { get; set; }
    }

    [JsonObject]
    public class OfferResponse
    {
        [JsonProperty("country")]
        public string CountryCode { get; set; }

        /// <summary>
        /// This property has no attribute and is filled by Json.NET's default case-insensitive name
        /// matching.
        /// </summary>
        public IReadOnlyCollection<Offer> Offers { get; set; }
    }
}
