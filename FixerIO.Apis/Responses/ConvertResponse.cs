/*
 * Json shape of a convert reply, holding the success flag, echoed query, rate info, historical
 * flag, date, converted result and any error object.
 */
using Newtonsoft.Json;
using System;
using Converter = FixerIO.Apis.Converters.DateConverter;

namespace FixerIO.Apis.Responses
{
    [JsonObject]
    public class ConvertResponse
    {
        [JsonProperty(PropertyName = "success")]
        public bool Success { get; set; }

        [JsonProperty(PropertyName = "query")]
        public QueryResponse Query { get; set; }

        [JsonProperty(PropertyName = "info")]
        public InfoResponse Info { get; set; }

        [JsonProperty(PropertyName = "historical")]
        public bool Historical { get; set; }

        /// <summary>
        /// Parsed through the aliased DateConverter, so the value must be a "yyyy-MM-dd" string.
        /// </summary>
        [JsonProperty(PropertyName = "date")]
        [JsonConverter(typeof(Converter))]
        public DateTime Date { get; set; }

        /// <summary>
        /// A reply without a result, such as a failed one, leaves this at 0.
        /// </summary>
        [JsonProperty(PropertyName = "result")]
        public double Result { get; set; }

        /// <summary>
        /// Left null when the reply carries no error object.
        /// </summary>
        [JsonProperty(PropertyName = "error")]
        public ErrorResponse Error { get; set; }
    }
}
