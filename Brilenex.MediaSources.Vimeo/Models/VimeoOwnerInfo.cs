using Newtonsoft.Json;

namespace Brilenex.MediaSources.Vimeo.Models
{
    /// <summary>
    /// Owner entry from the player config; only the display name is read.
    /// </summary>
    public class VimeoOwnerInfo
    {
        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
