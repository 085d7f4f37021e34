using System;
using System.Collections.Generic;
using System.Globalization;

namespace Brilenex.Framework
{
    /// <summary>
    /// Currency code to symbol look-up, built from the cultures the runtime knows.
    /// </summary>
    public static class CurrencyHelper
    {
        private static readonly Lazy<Dictionary<string, string>> Symbols = new Lazy<Dictionary<string, string>>(BuildSymbols);

        /// <summary>
        /// Finds the symbol of an ISO 4217 code (e.g. "USD" gives "$"); false when the code is unknown.
        /// </summary>
        public static bool TryGetCurrencySymbol(string currencyCode, out string symbol)
        {
            symbol = null;
            return !string.IsNullOrWhiteSpace(currencyCode) && Symbols.Value.TryGetValue(currencyCode.Trim(), out symbol);
        }

        private static Dictionary<string, string> BuildSymbols()
        {
            var symbols = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var culture in CultureInfo.GetCultures(CultureTypes.SpecificCultures))
            {
                try
                {
                    var region = new RegionInfo(culture.Name);
                    if (!symbols.ContainsKey(region.ISOCurrencySymbol))
                    {
                        symbols[region.ISOCurrencySymbol] = region.CurrencySymbol;
                    }
                }
                catch (ArgumentException)
                {
                    // A culture without a region has no currency.
                }
            }

            return symbols;
        }
    }
}
