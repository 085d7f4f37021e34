/*
 * Wraps the product reply: a success flag and the ProductResponse payload, which stays null when
 * absent.
 */
using Newtonsoft.Json;

namespace Paddle.Apis.Responses.V3
{
    [JsonObject]
    public class ProductDataResponse
    {
        [JsonProperty(PropertyName = "success")]
        public bool Success { get; set; }

        [JsonProperty(PropertyName = "response")]
        public ProductResponse Response { get; set; }
    }
}
