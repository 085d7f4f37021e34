/*
 * Declares extracting a sequence of YouTubePlayList from a JObject; the optional playlist token
 * name defaults to null.
 */
using System.Collections.Generic;
using Brilenex.MediaSources.YouTube.Models;
using Newtonsoft.Json.Linq;

namespace Brilenex.MediaSources.YouTube.Parsers
{
    public interface IYouTubePlaylistParser
    {
        IEnumerable<YouTubePlayList> GetPlayListsFromJObject(
            JObject jObject,
            string playlistTokenName = null);
    }
}
