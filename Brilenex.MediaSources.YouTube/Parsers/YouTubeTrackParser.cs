/*
 * Turns YouTube page JSON into YouTubeTrack values by two routes. The list methods find every
 * token with a renderer name (playlistVideoRenderer by default) and pass each to
 * ParseTrackFromTrackSource. They yield only the found results, lazily.
 * GetTrackFromYtPlayerConfigJson reads one videoDetails block, falls back to microformat values,
 * and reports failure through a TryResult instead of throwing. Both routes share helpers that give
 * zero for missing or unreadable numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Brilenex.Framework;
using Brilenex.MediaSources.YouTube.Extensions;
using Brilenex.MediaSources.YouTube.Models;
using Newtonsoft.Json.Linq;

namespace Brilenex.MediaSources.YouTube.Parsers
{
    public class YouTubeTrackParser : IYouTubeTrackParser
    {
        private const string TrackJTokenName = "playlistVideoRenderer";

        /// <summary>
        /// One shared instance serves both a missing videoDetails token and a blank videoId, so
        /// callers cannot tell those cases apart by the exception.
        /// </summary>
        private static readonly Exception YtPlayerConfigVideoDetailNotFoundException =
            new Exception("GetTrackFromYtPlayerConfigJson: videoDetails token not found");

        /// <summary>
        /// Returns NotFound when videoId is blank or when any step throws, since the empty catch
        /// swallows every exception.
        /// </summary>
        private TryGetResult<YouTubeTrack> ParseTrackFromTrackSource(JToken trackJToken)
        {
            try
            {
                var id = trackJToken.SelectToken("videoId")?.ToString();

                var title = trackJToken.SelectToken("title.runs[0].text")
                    ?.ToString();

                var thumbnail = trackJToken
                    .SelectToken("thumbnail.thumbnails[0].url")
                    ?.ToString();

                var duration = TimeSpan.Zero;
                var durationSecondsString = trackJToken.SelectToken("lengthSeconds")
                    ?.ToString();

                // Prefers the numeric lengthSeconds. When it is absent or not an int, the duration
                // comes from the display text instead.
                if (!durationSecondsString.IsNullOrWhiteSpace() &&
                    int.TryParse(durationSecondsString,
                        out var seconds))
                {
                    duration = TimeSpan.FromSeconds(seconds);
                }
                else
                {
                    var durationString = trackJToken.SelectToken("lengthText.simpleText")
                        ?.ToString();

                    // Pads the display text to hours:minutes:seconds: "45" becomes "00:00:45",
                    // "3:45" becomes "00:3:45", and "1:02:03" stays unchanged. Null text falls to
                    // the default arm, and the failed parse leaves duration at zero.
                    var value = durationString?.Count(c => c == ':') switch
                    {
                        0 => "00:00:" + durationString,
                        1 => "00:" + durationString,
                        _ => durationString
                    };

                    TimeSpan.TryParse(value, out duration);
                }

                var author = trackJToken
                    .SelectToken("shortBylineText.runs[0].text")
                    ?.ToString();

                var viewCountString = trackJToken.SelectToken("viewCountText.simpleText")
                    ?.ToString();

                var viewCount = ParseStringToUlong(viewCountString);

                var descriptionSnippet = trackJToken
                    .SelectToken("detailedMetadataSnippets[0].snippetText.runs[0].text")
                    ?.ToString();

                return id.IsNullOrWhiteSpace()
                    ? TryGetResult.NotFound<YouTubeTrack>()
                    : TryGetResult.Found(
                        new YouTubeTrack(id, duration, title.HtmlDecode(), thumbnail, author.HtmlDecode(), viewCount,
                            descriptionSnippet));
            }
            catch
            {
            }

            return TryGetResult.NotFound<YouTubeTrack>();
        }

        public IEnumerable<YouTubeTrack> GetTracksFromJsonSources(IReadOnlyCollection<string> jsonCollection)
        {
            foreach (var json in jsonCollection)
            {
                // JObject.Parse runs only when enumeration reaches this element, so malformed JSON
                // throws from the enumeration rather than from the call.
                var tokens = JObject.Parse(json).GetAllTokensWithName(TrackJTokenName);

                var youTubeTracksCollection = tokens.Select(trackJToken =>
                    ParseTrackFromTrackSource(trackJToken));

                // Tokens that fail to parse are dropped silently, so there can be fewer tracks
                // than renderer tokens.
                foreach (var trackTryGetResult in youTubeTracksCollection
                             .Where(trackTryGetResult => trackTryGetResult.IsFound))
                    yield return trackTryGetResult.Value;
            }
        }

        public IEnumerable<YouTubeTrack> GetTracksFromJObject(JObject jsonJObject, string trackTokenName = null)
        {
            // A null or whitespace name falls back to playlistVideoRenderer.
            var token = trackTokenName.IsNullOrWhiteSpace() ? TrackJTokenName : trackTokenName;
            var tokens = jsonJObject.GetAllTokensWithName(token);

            var youTubeTracksCollection = tokens.Select(trackJToken =>
                ParseTrackFromTrackSource(trackJToken));

            foreach (var trackTryGetResult in youTubeTracksCollection
                         .Where(trackTryGetResult => trackTryGetResult.IsFound))
                yield return trackTryGetResult.Value;
        }

        public TryResult<YouTubeTrack> GetTrackFromYtPlayerConfigJson(JObject jsonJObject)
        {
            try
            {
                // Prefers videoDetails under raw_player_response, then one from anywhere in the
                // tree. A null input gives null and the not-found result. SelectToken throws if a
                // recursive path matches several tokens, and the catch returns that error.
                var trackJToken = jsonJObject
                    ?.SelectToken("$..raw_player_response.videoDetails")
                    ?? jsonJObject
                        ?.SelectToken("$..videoDetails");

                if (trackJToken == null)
                    return new(YtPlayerConfigVideoDetailNotFoundException);

                var id = trackJToken.SelectToken("videoId")?.ToString();
                if (id.IsNullOrWhiteSpace())
                    return new(YtPlayerConfigVideoDetailNotFoundException);

                // Searched only under raw_player_response, so with the fallback videoDetails this
                // may be null and every microformat fallback is skipped.
                var microformatJToken = jsonJObject
                    .SelectToken("$..raw_player_response.microformat.playerMicroformatRenderer");

                var title = trackJToken.SelectToken("title")
                                ?.ToString()
                            ?? microformatJToken?.SelectToken("title.simpleText")?.ToString();

                var thumbnail = trackJToken
                    .SelectToken("thumbnail.thumbnails[0].url")
                    ?.ToString();

                var durationSecondsString = trackJToken.SelectToken("lengthSeconds")
                    ?.ToString();

                // Zero, whether the field was missing or really 0, triggers the microformat
                // fallback.
                var duration = ParseSecondsToTimeSpan(durationSecondsString);
                if (duration == TimeSpan.Zero)
                {
                    var lengthSeconds = microformatJToken?.SelectToken("lengthSeconds")?.ToString();
                    duration = ParseSecondsToTimeSpan(lengthSeconds);
                }

                // Falls back to the microformat channel name and then to an empty string, so
                // unlike title it is never null.
                var author = trackJToken.SelectToken("author")
                                 ?.ToString() ??
                             microformatJToken?.SelectToken("ownerChannelName")
                                 ?.ToString() ?? string.Empty;

                var viewCountString = trackJToken.SelectToken("viewCount")
                    ?.ToString();

                var viewCount = ParseStringToUlong(viewCountString);

                var descriptionSnippet = trackJToken.SelectToken("shortDescription")
                    ?.ToString();

                return new(new YouTubeTrack(id, duration, title.HtmlDecode(), thumbnail, author.HtmlDecode(), viewCount,
                    descriptionSnippet));
            }
            catch (Exception e)
            {
                return new(e);
            }
        }

        /// <summary>
        /// Strips every non-digit first, so "1,234,567 views" gives 1234567. Blank text, digitless
        /// text and values above ulong.MaxValue give 0.
        /// </summary>
        private ulong ParseStringToUlong(string value)
        {
            return !value.IsNullOrWhiteSpace() && ulong.TryParse(Regex.Replace(value, @"\D", ""), out var result)
                ? result
                : default;
        }

        /// <summary>
        /// "213" gives 3 minutes 33 seconds. Blank, non-numeric or out-of-int-range text gives
        /// TimeSpan.Zero.
        /// </summary>
        private TimeSpan ParseSecondsToTimeSpan(string value)
        {
            return !value.IsNullOrWhiteSpace() && int.TryParse(value, out var parsedValue)
                ? TimeSpan.FromSeconds(parsedValue)
                : TimeSpan.Zero;
        }
    }
}
