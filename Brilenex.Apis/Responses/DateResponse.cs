/*
 * Backend reply to the UTC time query; its time field becomes Date.
 */
using System;
using Newtonsoft.Json;

namespace Brilenex.Apis.Responses
{
    [JsonObject]
    public class DateResponse
    {
        [JsonProperty(PropertyName = "time")]
        public DateTime Date { get; set; }
    }
}
