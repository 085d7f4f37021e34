/*
 * Extension methods that convert plan types to Paddle product ids and turn a product reply into a
 * SubscriptionPrice. Both directions check against the same id table and throw
 * IndexOutOfRangeException for an unknown plan or id. The price service uses the two-argument
 * reply converter.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Brilenex.Framework;
using Brilenex.InApps.Paddle.Models;
using Brilenex.InApps.Paddle.Models.Enums;
using Paddle.Apis.Responses;
using Paddle.Apis.Responses.V3;

namespace Brilenex.InApps.Paddle.Translators
{
    [ExcludeFromCodeCoverage]
    public static class SubscriptionPriceTranslator
    {
        public static string ToProductId(this SubscriptionType subscriptionType, 
            IReadOnlyDictionary<SubscriptionType, string> productIds)
        {
            if (!productIds.TryGetValue(subscriptionType, out var productId))
                throw new System.IndexOutOfRangeException("Invalid product type");
            return productId;
        }

        /// <summary>
        /// Uses the current price listed in productPrices for this product and currency when both
        /// are present; otherwise it uses the reply's gross price.
        /// </summary>
        public static Models.SubscriptionPrice ToSubscriptionPrice(
            this ProductsResponse response, 
            IReadOnlyDictionary<SubscriptionType, string> productIds, 
            IReadOnlyDictionary<string, ProductResponse> productPrices)
        {
            // A null reply maps to null rather than throwing.
            if (response is null) return null;
            if (!productIds.Values.Contains(response.ProductId))
                throw new System.IndexOutOfRangeException("Invalid product type");
            
            // When several plans share the id, only the first one found is used here; the price
            // service then expands the result to the other plans.
            return new Models.SubscriptionPrice(
                productIds.Keys.FirstOrDefault(k => productIds[k] == response.ProductId),
                productPrices.ContainsKey(response.ProductId) && 
                      productPrices[response.ProductId].CurrentPrices.ContainsKey(response.Currency) 
                    ? productPrices[response.ProductId].CurrentPrices[response.Currency]
                    : response.Price.Gross,
                response.Price.Gross,
                CurrencyHelper.TryGetCurrencySymbol(response.Currency, out var currencyClassicSign) ? currencyClassicSign 
                    : response.Currency,
                response.Currency);
        }
        
        public static Models.SubscriptionPrice ToSubscriptionPrice(this ProductsResponse response, 
            IReadOnlyDictionary<SubscriptionType, string> productIds)
        {
            if (response is null) return null;
            if (!productIds.Values.Contains(response.ProductId))
                throw new System.IndexOutOfRangeException("Invalid product type");
            
            // Net comes from the reply's net price. The display currency is the symbol
            // CurrencyHelper finds, or the currency code itself when it finds none.
            return new Models.SubscriptionPrice(
                productIds.Keys.FirstOrDefault(k => productIds[k] == response.ProductId),
                 response.Price.Gross,
                response.Price.Net,
                CurrencyHelper.TryGetCurrencySymbol(response.Currency, out var currencyClassicSign) ? currencyClassicSign 
                    : response.Currency,
                response.Currency);
        }
    }
}
