/*
 * Immutable price record for one subscription plan: gross and net amounts, a display currency and
 * its currency code.
 */
using System.Diagnostics.CodeAnalysis;
using Brilenex.InApps.Paddle.Models.Enums;

namespace Brilenex.InApps.Paddle.Models
{
    [ExcludeFromCodeCoverage]
    public class SubscriptionPrice
    {
        public readonly SubscriptionType ProductType;
        public readonly double Price, PriceNet;
        public readonly string Currency, CurrencyCode;
        
        public SubscriptionPrice(SubscriptionType productType, double price, double priceNet, string currency, string currencyCode)
        {
            ProductType = productType;
            Price = price;
            PriceNet = priceNet;
            Currency = currency;
            CurrencyCode = currencyCode;
        }

        /// <summary>
        /// Shortcut for US-dollar prices with the "$" symbol; net defaults to 0 when not given, as
        /// in the provider's fallback price table.
        /// </summary>
        public static SubscriptionPrice USD(SubscriptionType productType, double price, double priceNet = 0) =>
            new SubscriptionPrice(productType, price, priceNet, "$", "USD");
    }
}
