/*
 * The JSON shape of a quality map, in which each key is a quality label (auto or a height such as
 * 720) and each value is a list of stream entries. DailymotionTranslator reads only the numbered
 * lists from 240 to 1080.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Brilenex.MediaSources.Dailymotion.Models
{
    [ExcludeFromCodeCoverage]
    [JsonObject]
    public class DailyMotionQualities
    {
        [JsonProperty(PropertyName = "auto")]
        public List<DailyMotionQuality> Auto { get; set; }

        [JsonProperty(PropertyName = "240")]
        public List<DailyMotionQuality> Q240 { get; set; }

        [JsonProperty(PropertyName = "380")]
        public List<DailyMotionQuality> Q380 { get; set; }

        [JsonProperty(PropertyName = "480")]
        public List<DailyMotionQuality> Q480 { get; set; }

        [JsonProperty(PropertyName = "720")]
        public List<DailyMotionQuality> Q720 { get; set; }

        [JsonProperty(PropertyName = "1080")]
        public List<DailyMotionQuality> Q1080 { get; set; }
    }
}
