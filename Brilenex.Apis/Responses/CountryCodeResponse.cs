/*
 * Backend reply to the country lookup; its code field holds the country code.
 */
using Newtonsoft.Json;

namespace Brilenex.Apis.Responses
{
    [JsonObject]
    public class CountryCodeResponse
    {
        [JsonProperty(PropertyName = "code")]
        public string Code { get; set; }
    }
}
