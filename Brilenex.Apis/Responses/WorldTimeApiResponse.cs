/*
 * Fields read from the public world-time service: UTC time, Unix seconds, the time-zone name and
 * the client address the service saw.
 */
using System;
using Newtonsoft.Json;

namespace Brilenex.Apis.Responses
{
    public class WorldTimeApiResponse
    {
        [JsonProperty("utc_datetime")]
        public DateTime UtcDateTime { get; set; }

        [JsonProperty("unixtime")]
        public long UnixTime { get; set; }

        [JsonProperty("timezone")]
        public string TimeZone { get; set; }

        [JsonProperty("client_ip")]
        public string ClientIp { get; set; }
    }
}
