/*
 * Subscription links from subscriptionInfo, kept as plain strings for update, cancel and marketing
 * cancel pages.
 */
using Newtonsoft.Json;

namespace Brilenextool.Apis.Responses
{
    public class SubscriptionInfo
    {
        [JsonProperty("updateUrl")]
        public string UpdateUrl { get; set; }

        [JsonProperty("cancelUrl")]
        public string CancelUrl { get; set; }

        [JsonProperty("marketingCancelUrl")]
        public string MarketingCancelUrl { get; set; }
    }
}
