/*
 * Holds the single numeric amount returned by both money routes.
 */
using Newtonsoft.Json;

namespace Brilenex.Apis.Responses
{
    public class GetAmountResponse
    {
        [JsonProperty("amount")]
        public double Amount { get; set; }
    }
}
