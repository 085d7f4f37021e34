/*
 * Maps one thumbnail entry from the JSON output; width and height are plain ints, so a missing key
 * leaves them at 0.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace Brilenex.Ytdl.Model
{
    [ExcludeFromCodeCoverage]
    public class YtdlThumbnailInfo
    {
        [JsonProperty("id")] public string Id { get; set; }

        [JsonProperty("width")] public int Width { get; set; }

        [JsonProperty("url")] public string Url { get; set; }

        [JsonProperty("height")] public int Height { get; set; }
    }
}
