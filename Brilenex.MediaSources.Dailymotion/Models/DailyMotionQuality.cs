/*
 * One stream entry in a quality list; only its url field is deserialized.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Brilenex.MediaSources.Dailymotion.Models
{
    [ExcludeFromCodeCoverage]
    [JsonObject]
    public class DailyMotionQuality
    {
        [JsonProperty(PropertyName = "url")]
        public string Url { get; set; }
    }
}
