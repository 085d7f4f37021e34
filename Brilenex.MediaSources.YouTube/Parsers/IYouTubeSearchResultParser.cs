/*
 * Declares extracting a read-only collection of YouTubeSearchResultItem from one JSON JObject.
 */
using System.Collections.Generic;
using Brilenex.MediaSources.YouTube.Models;
using Newtonsoft.Json.Linq;

namespace Brilenex.MediaSources.YouTube.Parsers
{
    public interface IYouTubeSearchResultParser
    {
        IReadOnlyCollection<YouTubeSearchResultItem> GetYouTubeItems(JObject jsonJObject);
    }
}
