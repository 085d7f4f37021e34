/*
 * Maps one price's gross, net and tax amounts from JSON; any field missing from the reply reads as
 * 0.
 */
using Newtonsoft.Json;

namespace Paddle.Apis.Responses
{
    [JsonObject]
    public class PriceItemResponse
    {
        [JsonProperty("gross")]
        public double Gross { get; set; }
        [JsonProperty("net")]
        public double Net { get; set; }
        [JsonProperty("tax")]
        public double Tax { get; set; }
    }
}
