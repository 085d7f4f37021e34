/*
 * Wraps the prices reply: a success flag and the PriceResponse payload, which stays null when
 * absent.
 */
using Newtonsoft.Json;

namespace Paddle.Apis.Responses
{
    [JsonObject]
    public class SubscriptionPriceResponse
    {
        [JsonProperty(PropertyName = "success")]
        public bool Success { get; set; }

        [JsonProperty(PropertyName = "response")]
        public PriceResponse Response { get; set; }
    }
}
