/*
 * Declares three ways to get YouTubeTrack values: a sequence from JSON source strings, a sequence
 * from a JObject with optional token name, or one TryResult from a player config JObject.
 */
using System.Collections.Generic;
using Brilenex.Framework;
using Brilenex.MediaSources.YouTube.Models;
using Newtonsoft.Json.Linq;

namespace Brilenex.MediaSources.YouTube.Parsers
{
    public interface IYouTubeTrackParser
    {
        IEnumerable<YouTubeTrack> GetTracksFromJsonSources(IReadOnlyCollection<string> content);

        IEnumerable<YouTubeTrack> GetTracksFromJObject(JObject jsonJObject, string trackTokenName = null);

        TryResult<YouTubeTrack> GetTrackFromYtPlayerConfigJson(JObject jsonJObject);
    }
}
