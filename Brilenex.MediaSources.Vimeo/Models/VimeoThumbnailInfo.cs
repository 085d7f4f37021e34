using Newtonsoft.Json;

namespace Brilenex.MediaSources.Vimeo.Models
{
    /// <summary>
    /// Thumbnail URLs keyed by width in the config JSON. Only the 640 entry is used for previews.
    /// </summary>
    public class VimeoThumbnailInfo
    {
        [JsonProperty("1280")]
        public string Width1280 { get; set; }
        
        [JsonProperty("960")]
        public string Width960 { get; set; }
        
        [JsonProperty("640")]
        public string Width640 { get; set; }
        
        [JsonProperty("base")] 
        public string Base { get; set; }
    }
}
