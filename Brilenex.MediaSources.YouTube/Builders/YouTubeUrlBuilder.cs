using Brilenex.Framework;
using System;

namespace Brilenex.MediaSources.YouTube.Builders
{
    /// <summary>
    /// Builds the site's addresses. None of the arguments are URL-encoded here, so callers must
    /// pass values that are already encoded.
    /// </summary>
    public class YouTubeUrlBuilder : IYouTubeUrlBuilder
    {
        private const string CleanVideoUrlFormat = "http://www.youtube.com/watch?v={0}";
        /// <summary>
        /// The fixed query string is sent as is. Only the video id varies.
        /// </summary>
        private const string DetailVideoInfoUrlFormat = "https://www.youtube.com/get_video_info?&video_id={0}&el=detailpage&ps=default&eurl=&gl=US&hl=en&disable_polymer=true&html5=1&c=TVHTML5&cver=6.20180913";
        private const string PlaylistBaseUrlFormat = "https://www.youtube.com/playlist?list={0}";
        private const string PlaylistUrlWithVideoIdFormat = "https://www.youtube.com/watch?v={0}&list={1}";
        private const string PreviewSourceUrlFormat = "https://i3.ytimg.com/vi/{0}/mqdefault.jpg";
        private const string YoutubeBase = "https://www.youtube.com";
        private const string YouTubeSearchApiUrlFormat = "https://www.youtube.com/youtubei/v1/search?key={0}";
        private const string YouTubeSearchQueryUrlFormat = "https://www.youtube.com/results?search_query={0}";
        private const string YouTubePlayerApiUrlFormat = "https://www.youtube.com/youtubei/v1/player?key={0}";

        public string GetVideoUrl(string videoId)
        {
            return string.Format(CleanVideoUrlFormat, videoId);
        }

        public string GetDetailVideoInfoUrl(string videoId)
        {
            return string.Format(DetailVideoInfoUrlFormat, videoId);
        }

        public string GetPreviewSourceUrl(string videoId)
        {
            return string.Format(PreviewSourceUrlFormat, videoId);
        }

        public string GetPlaylistUrl(string playlistId, string videoId = null)
        {
            // Only playlist ids starting with "PU" (in any case) are paired with a video.
            // Otherwise the video id is dropped.
            if (!playlistId.StartsWith("PU", StringComparison.OrdinalIgnoreCase) || videoId.IsNullOrWhiteSpace())
            {
                return string.Format(PlaylistBaseUrlFormat, playlistId);
            }

            return string.Format(PlaylistUrlWithVideoIdFormat, videoId, playlistId);
        }

        public string GetYoutubeSearchQueryUrl(string query)
        {
            // The query is inserted raw. Spaces or '&' in it will break the URL unless the caller
            // has encoded it.
            return string.Format(YouTubeSearchQueryUrlFormat, query);
        }

        public string GetYoutubeSearchApiUrl(string innerTubeApiKey)
        {
            return string.Format(YouTubeSearchApiUrlFormat, innerTubeApiKey);
        }

        public string GetYoutubePlayerApiUrl(string innerTubeApiKey)
        {
            return string.Format(YouTubePlayerApiUrlFormat, innerTubeApiKey);
        }

        public string GetChannelUrl(string channelId)
        {
            return "https://www.youtube.com/channel/" + channelId;
        }

        public string GetUrlFromRelativePath(string relativePath)
        {
            var startSymbol = relativePath?.StartsWith("/") == true
                ? string.Empty
                : "/";

            return YoutubeBase + startSymbol + relativePath;
        }

        public string GetUserUrl(string userUrl)
        {
            // Chooses the /user/ or /c/ form depending on whether the input matches "/user/". In
            // both cases the id comes from YoutubeUrlValidator.
            return userUrl.IsMatchingIgnoreCase("/user/")
                ? "https://www.youtube.com/user/" + YoutubeUrlValidator.GetUserIdFromUrl(userUrl)
                : "https://www.youtube.com/c/" + YoutubeUrlValidator.GetUserIdFromUrl(userUrl);
        }
    }
}
