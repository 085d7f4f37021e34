/*
 * Fetches a Dailymotion embed page for a video id, cuts the JSON object that follows "qualities"
 * out of it with a regex and deserializes it. Direct links in that object are returned first;
 * otherwise each non-blank auto URL is fetched as an M3U playlist, and the first playlist yielding
 * links wins. Null means nothing was found.
 */
using Brilenex.Framework;
using Brilenex.MediaSources.Dailymotion.Models;
using Brilenex.MediaSources.Dailymotion.Translator;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Brilenex.MediaSources.Dailymotion.Providers
{
    public class DailymotionVideoDownloadInfoProvider : IDailymotionVideoDownloadInfoProvider
    {
        private const string JsonLinkFormat = "http://www.dailymotion.com/embed/video/{0}";
        /// <summary>
        /// The lookbehind and lookahead keep "qualities": and the trailing comma out of the match,
        /// so match.Value is only the JSON object; the greedy .* runs to the last "}]}" followed by
        /// a comma.
        /// </summary>
        private const string JsonPattern = @"(?<=""qualities"":){.*}]}(?=,)";

        private readonly HttpClient _httpClient;

        public DailymotionVideoDownloadInfoProvider()
        {
            var httpClientHandler = new HttpClientHandler { UseCookies = true };
            _httpClient = new HttpClient(httpClientHandler);

            // Both calls add to the same Cookie header, so every request sends both filter
            // cookies.
            _httpClient.DefaultRequestHeaders.Add(HttpRequestHeader.Cookie.ToString(), "family_filter=off");
            _httpClient.DefaultRequestHeaders.Add(HttpRequestHeader.Cookie.ToString(), "ff=off");
        }

        public async Task<IReadOnlyCollection<DailymotionVideoDownloadInfo>> GetAsync(string id)
        {
            // get http data
            var jsonLink = string.Format(JsonLinkFormat, id);
            var result = await _httpClient.GetStringAsync(jsonLink).ConfigureAwait(false);

            // apply regex
            var match = Regex.Match(result, JsonPattern, RegexOptions.Multiline | RegexOptions.CultureInvariant);
            // Null, not an empty collection, signals that the page had no qualities block.
            if (!match.Success)
            {   // if its not returned something
                return null;
            }

            // deserialize to class
            var qualities = JsonConvert.DeserializeObject<DailyMotionQualities>(match.Value);

            var downloadInfos = qualities.ToDailymotionVideoDownloadInfos(id).ToArray();
            if (downloadInfos.Length != 0)
            {   // if its direct link
                return downloadInfos;
            }

            // else try if its indirect link; a quality object without an auto list has none
            foreach (var autoQuality in (qualities.Auto ?? new List<DailyMotionQuality>()).Where(q => !q.Url.IsNullOrWhiteSpace()))
            {
                // Playlists are fetched in list order; a failed request throws out of GetAsync.
                result = await _httpClient.GetStringAsync(autoQuality.Url).ConfigureAwait(false);

                downloadInfos = result.M3UToDailymotionVideoDownloadInfos().ToArray();
                if (downloadInfos.Length != 0)
                {   // if its returned links
                    return downloadInfos;
                }
            }

            // Reached when no auto URL exists or none yields links.
            return null;
        }
    }
}
