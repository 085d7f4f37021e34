using Newtonsoft.Json;

namespace Brilenex.MediaSources.Vimeo.Models
{
    /// <summary>
    /// Root of the player config JSON; only the "video" object is mapped.
    /// </summary>
    public class VimeoPlayerConfig
    {
        [JsonProperty("video")]
        public VimeoVideoInfo VideoInfo { get; set; }
    }
}
