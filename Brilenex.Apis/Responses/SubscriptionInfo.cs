/*
 * Subscription management links from the license reply: an update link, a cancel link and a
 * separate marketing cancel link.
 */
using Newtonsoft.Json;

namespace Brilenex.Apis.Responses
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
