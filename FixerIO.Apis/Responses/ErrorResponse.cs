/*
 * Json shape of the error object in a failed convert reply, holding a numeric code and an info
 * string.
 */
using Newtonsoft.Json;

namespace FixerIO.Apis.Responses
{
    [JsonObject]
    public class ErrorResponse
    {
        [JsonProperty(PropertyName = "code")]
        public int Code { get; set; }

        [JsonProperty(PropertyName = "info")]
        public string Info { get; set; }
    }
}
