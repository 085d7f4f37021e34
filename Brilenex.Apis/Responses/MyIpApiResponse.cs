/*
 * Reply of the IP lookup: the address, the country, and a short country code read from the cc
 * field.
 */
using Newtonsoft.Json;

namespace Brilenex.Apis.Responses
{
    public class MyIpApiResponse
    {
        [JsonProperty("ip")]
        public string Ip { get; set; }

        [JsonProperty("country")]
        public string Country { get; set; }

        [JsonProperty("cc")]
        public string CountryCode { get; set; }
    }
}
