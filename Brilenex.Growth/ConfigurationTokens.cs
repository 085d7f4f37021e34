/*
 * Holds the three hypothesis identifiers the growth code recognizes as constants. HypothesisList
 * gathers the same three values into one array for code that needs them together.
 */
using System.Diagnostics.CodeAnalysis;

namespace Brilenex.Growth
{
    [ExcludeFromCodeCoverage]
    public static class ConfigurationTokens
    {
        public const string PriceHypothesisId = "ab_test_10112";
        public const string DiscountHypothesisId = "ab_test_9052";
        public const string RaffleHypothesisId = "ab_test_747";

        public static readonly string[] HypothesisList =
        [
            PriceHypothesisId,
            DiscountHypothesisId,
            RaffleHypothesisId,
        ];
    }
}
