using System;
using System.Linq;
using System.Collections.Generic;
using Brilenex.Framework;
using Brilenex.MediaSources.YouTube.Builders;
using Brilenex.MediaSources.YouTube.Models;
using Newtonsoft.Json.Linq;
using Brilenex.MediaSources.Enums;

namespace Brilenex.MediaSources.YouTube.Parsers
{
    /// <summary>
    /// Flattens a search response into one list of videos, playlists and channels, tagged by
    /// UrlCheckResult so callers can tell the kinds apart.
    /// </summary>
    public class YouTubeSearchResultParser : IYouTubeSearchResultParser
    {
        private const string TrackTokenName = "videoRenderer";

        private readonly IYouTubeTrackParser _youTubeTrackParser;
        private readonly IYouTubePlaylistParser _youTubePlaylistParser;
        private readonly IYouTubeChannelParser _youTubeChannelParser;
        private readonly IYouTubeUrlBuilder _youTubeUrlBuilder;

        public YouTubeSearchResultParser(IYouTubeTrackParser youTubeTrackParser, IYouTubePlaylistParser youTubePlaylistParser, IYouTubeChannelParser youTubeChannelParser, IYouTubeUrlBuilder youTubeUrlBuilder)
        {
            _youTubeTrackParser = youTubeTrackParser;
            _youTubePlaylistParser = youTubePlaylistParser;
            _youTubeChannelParser = youTubeChannelParser;
            _youTubeUrlBuilder = youTubeUrlBuilder;
        }

        public IReadOnlyCollection<YouTubeSearchResultItem> GetYouTubeItems(JObject jsonJObject)
        {
            //According to YouTube classification, the track type is "video"
            var items = new List<YouTubeSearchResultItem>();

            // Collects every entry of any itemSectionRenderer.contents array at any depth, so
            // results spread over several sections end up in one list.
            var itemJObjects = jsonJObject
                .SelectTokens("$..itemSectionRenderer.contents")
                .SelectMany(w => w.Children())
                .Select(w => w.ToObject<JObject>()).ToArray();

            foreach (var itemJObject in itemJObjects)
            {
                // Only the first property name picks the kind. An empty entry has no property and
                // is skipped.
                var firstProperty = itemJObject.Properties().FirstOrDefault();
                if (firstProperty == null)
                    continue;
                var rendererName = firstProperty.Name;

                // A shelf and a single video both go to the track parser under the videoRenderer
                // name, so videos nested inside a shelf are picked up too.
                if (rendererName.IsMatchingIgnoreCase("shelfRenderer") || rendererName.IsMatchingIgnoreCase(TrackTokenName))
                {
                    // Videos without an id are already dropped by the track parser.
                    var youTubeTracks = _youTubeTrackParser.GetTracksFromJObject(itemJObject, TrackTokenName).ToArray();
                    items.AddRange(youTubeTracks
                        .Select(w => new YouTubeSearchResultItem(
                            w.Id,
                            w.Duration,
                            w.Title,
                            w.ThumbnailLink,
                            w.Uploader,
                            _youTubeUrlBuilder.GetVideoUrl(w.Id),
                            MediaSourceUrlCheckResult.VideoUrl,
                            w.ViewCount,
                            subscriberCountText: String.Empty,
                            descriptionSnippet: w.DescriptionSnippet))
                    );
                }
                else if (rendererName.IsMatchingIgnoreCase("playlistRenderer"))
                {
                    // Playlists have no duration or views here, so both are zero. The header track
                    // count becomes VideoCount.
                    var youTubePlaylists = _youTubePlaylistParser.GetPlayListsFromJObject(itemJObject).ToArray();
                    items.AddRange(youTubePlaylists.Select(w =>
                        new YouTubeSearchResultItem(id: w.Id,
                            duration: TimeSpan.Zero,
                            title: w.Title,
                            thumbnailLink: w.ThumbnailLink,
                            uploader: String.Empty,
                            url: w.Url,
                            MediaSourceUrlCheckResult.PlaylistUrl,
                            viewCount: 0,
                            videoCount: w.HeaderTrackCount,
                            subscriberCountText: String.Empty,
                            descriptionSnippet: w.DescriptionSnippet)
                    ));

                }
                else if (rendererName.IsMatchingIgnoreCase("channelRenderer"))
                {
                    // The subscriber count stays as display text and is not parsed.
                    var youTubeChannels = _youTubeChannelParser.GetChannelsFromJObject(itemJObject).ToArray();
                    items.AddRange(youTubeChannels.Select(w =>
                        new YouTubeSearchResultItem(id: w.Id,
                            duration: TimeSpan.Zero,
                            title: w.Title,
                            thumbnailLink: w.ThumbnailLink,
                            uploader: String.Empty,
                            url: w.Url,
                            MediaSourceUrlCheckResult.ChannelUrl,
                            viewCount: 0,
                            videoCount: w.VideoCount,
                            subscriberCountText: w.SubscriberCountText,
                            descriptionSnippet: w.DescriptionSnippet)
                    ));
                }
            }
            // Other renderer kinds are ignored. The order follows the response, and the list is
            // empty when nothing matched.
            return items;
        }


    }
}
