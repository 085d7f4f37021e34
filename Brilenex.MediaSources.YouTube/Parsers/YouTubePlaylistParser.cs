using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using JetBrains.Annotations;
using Brilenex.Framework;
using Brilenex.MediaSources.YouTube.Builders;
using Brilenex.MediaSources.YouTube.Extensions;
using Brilenex.MediaSources.YouTube.Models;
using Newtonsoft.Json.Linq;

namespace Brilenex.MediaSources.YouTube.Parsers
{
    [UsedImplicitly]
    public class YouTubePlaylistParser : IYouTubePlaylistParser
    {
        private const string PlayListTokenName = "playlistRenderer";

        private readonly IYouTubeUrlBuilder _youTubeUrlBuilder;

        public YouTubePlaylistParser(IYouTubeUrlBuilder youTubeUrlBuilder)
        {
            _youTubeUrlBuilder = youTubeUrlBuilder;
        }

        private TryGetResult<YouTubePlayList> ParseFromSource(JToken playlistJToken)
        {
            try
            {
                string playlistId = playlistJToken.SelectToken("playlistId")?.ToString();
                string title = playlistJToken.SelectToken("title.simpleText")?.ToString();
                string thumbnailLink = (playlistJToken.SelectToken("$..thumbnail.thumbnails[0].url") ?? playlistJToken.SelectToken("thumbnails[0].thumbnails[0].url"))?.ToString();
                
                int videoCount = 0;
                string videoCountText = playlistJToken.SelectToken("videoCount")?.ToString();
                if (!videoCountText.IsNullOrWhiteSpace())
                {
                    int.TryParse(Regex.Replace(videoCountText, @"\D", ""), out videoCount);
                }

                string playlistLink = playlistJToken.SelectToken("navigationEndpoint.commandMetadata.webCommandMetadata.url")?.ToString();
                string playlistUrl = playlistLink.IsNullOrWhiteSpace() ? string.Empty : _youTubeUrlBuilder.GetUrlFromRelativePath(playlistLink);

                var videoListBuilder = new StringBuilder();
                foreach (var childVideoJToken in playlistJToken.SelectTokens("$..childVideoRenderer"))
                {
                    string videoTitle = childVideoJToken.SelectToken("title.simpleText")?.ToString();
                    string videoLengthText = childVideoJToken.SelectToken("lengthText.simpleText")?.ToString();

                    if (!videoTitle.IsNullOrWhiteSpace())
                    {
                        if (videoListBuilder.Length > 0)
                        {
                            videoListBuilder.Append(" • ");
                        }

                        videoListBuilder.Append(videoTitle + " - " + videoLengthText);
                    }
                }

                string videoTitles = videoListBuilder.ToString();

                return playlistId.IsNullOrWhiteSpace()
                    ? TryGetResult.NotFound<YouTubePlayList>()
                    : TryGetResult.Found(new YouTubePlayList(playlistId, title, thumbnailLink, videoCount, playlistUrl, videoTitles));
            }
            catch
            {
                // ignored
            }

            return TryGetResult.NotFound<YouTubePlayList>();
        }

        public IEnumerable<YouTubePlayList> GetPlayListsFromJObject([NotNull] JObject jObject, string playlistTokenName = null)
        {
            string tokenName = playlistTokenName.IsNullOrWhiteSpace() ? PlayListTokenName : playlistTokenName;
            IReadOnlyCollection<JToken> jTokens = jObject.GetAllTokensWithName(tokenName);
            foreach (TryGetResult<YouTubePlayList> playlistTryGetResult in jTokens.Select(ParseFromSource).Where(tryGetResult => tryGetResult.IsFound))
            {
                yield return playlistTryGetResult.Value;
            }
        }
    }
}
