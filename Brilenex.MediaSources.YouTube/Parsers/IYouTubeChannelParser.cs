/*
 * Declares extracting a sequence of YouTubeChannel from a JObject, with an optional token name
 * that defaults to null.
 */
using System.Collections.Generic;
using Brilenex.MediaSources.YouTube.Models;
using Newtonsoft.Json.Linq;

namespace Brilenex.MediaSources.YouTube.Parsers
{
    public interface IYouTubeChannelParser
    {
        IEnumerable<YouTubeChannel> GetChannelsFromJObject(JObject jObject, string channelTokenName = null);
    }
}
