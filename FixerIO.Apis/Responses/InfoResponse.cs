/*
 * Json shape of the rate details in a convert reply.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace FixerIO.Apis.Responses
{
    [JsonObject]
    public class InfoResponse
    {
        /// <summary>
        /// Arrives as Unix seconds and is turned into a DateTime by UnixDateTimeConverter.
        /// </summary>
        [JsonProperty(PropertyName = "timestamp")]
        [JsonConverter(typeof(UnixDateTimeConverter))]
        public DateTime TimeStamp { get; set; }

        [JsonProperty(PropertyName = "rate")]
        public double Rate { get; set; }
    }
}
