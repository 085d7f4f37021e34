/*
 * Json shape of the query the service echoes back, holding the source and target codes and the
 * amount requested.
 */
using Newtonsoft.Json;

namespace FixerIO.Apis.Responses
{
    [JsonObject]
    public class QueryResponse
    {
        [JsonProperty(PropertyName = "from")]
        public string From { get; set; }

        [JsonProperty(PropertyName = "to")]
        public string To { get; set; }

        [JsonProperty(PropertyName = "amount")]
        public double Amount { get; set; }
    }
}
