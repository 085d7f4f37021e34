using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Brilenex.MediaSources.Vimeo.Models
{
    /// <summary>
    /// One progressive stream entry. Its height is used as the resolution when choosing a stream.
    /// </summary>
    [ExcludeFromCodeCoverage]
    [JsonObject]
    public class VimeoVideoDownloadInfo
    {
        [JsonProperty(PropertyName = "url")]
        public string Url { get; set; }
        
        /// <summary>
        /// A missing height deserializes to 0.
        /// </summary>
        [JsonProperty(PropertyName = "height")]
        public int Resolution { get; set; }
    }
}
