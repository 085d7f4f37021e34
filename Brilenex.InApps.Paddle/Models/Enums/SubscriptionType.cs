/*
 * Subscription plans, each with a display description. Unnumbered members take 0 through 5 in
 * order. The three test members carry explicit values, so the earlier members keep their numbers.
 */
using System.ComponentModel;

namespace Brilenex.InApps.Paddle.Models.Enums
{
    public enum SubscriptionType
    {
        [Description("None")]
        None,

        [Description("1 Month")]
        OneMonth,

        [Description("3 Months")]
        ThreeMonths,

        [Description("Year")]
        Year,

        [Description("Infinity")]
        Infinite,

        [Description("1 Month with Trial")]
        OneMonthWithTrial,

        [Description("1 Month for 905 test")]
        OneMonth905 = 723,

        [Description("3 Months for 905 test")]
        ThreeMonths905 = 905,

        [Description("Infinity for 905 test")]
        Infinite905 = 887
    }
}
