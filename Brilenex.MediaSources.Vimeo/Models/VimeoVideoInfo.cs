using Newtonsoft.Json;

namespace Brilenex.MediaSources.Vimeo.Models
{
    /// <summary>
    /// Video section of the player config. Duration is in seconds, and a missing duration becomes
    /// 0.
    /// </summary>
    public class VimeoVideoInfo
    {
        [JsonProperty("title")]
        public string Title { get; set; }
        
        [JsonProperty("height")]
        public int Height { get; set; }
        
        [JsonProperty("width")]
        public int Width { get; set; }
        
        [JsonProperty("duration")]
        public int Duration { get; set; }
        
        [JsonProperty("thumbs")] 
        public VimeoThumbnailInfo Thumbnails { get; set; }
        
        [JsonProperty("owner")]
        public VimeoOwnerInfo Owner { get; set; }
    }
}
