/*
 * Record holding two optional Json.NET objects, settable only during initialization.
 */
using Newtonsoft.Json.Linq;

namespace Brilenex.MediaSources.YouTube.Models;

public record YouTubePageJson
{
    public JObject? YtPlayerConfig { get; init; }
    public JObject? YtPlayerWebPlayerContextConfig { get; init; }
}
