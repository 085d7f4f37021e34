/*
 * Fetches one video's title, duration, thumbnail and owner name from the Dailymotion public API as
 * JSON and maps them to DailymotionMediaInfo. Missing fields become empty strings, and a missing
 * or non-integer duration becomes zero.
 */
#region

using System;
using System.Net.Http;
using System.Threading.Tasks;
using Brilenex.MediaSources.Dailymotion.Models;
using Newtonsoft.Json.Linq;

#endregion

namespace Brilenex.MediaSources.Dailymotion.Providers
{
    public class DailymotionMediaInfoProvider : IDailymotionMediaInfoProvider
    {
        private const string VideoInfoUrlFormat = "https://api.dailymotion.com/video/{0}?fields=duration,title,thumbnail_small_url,owner.screenname";

        private readonly HttpClient _httpClient;

        public DailymotionMediaInfoProvider(HttpClient httpClient = null)
        {
            // Without an injected client, a new one is created for this instance.
            this._httpClient = httpClient ?? new HttpClient();
        }

        public async Task<DailymotionMediaInfo> GetMediaInfoAsync(string id)
        {
            string url = string.Format(VideoInfoUrlFormat, id);
            // GetStringAsync throws on a non-success status and JObject.Parse throws on invalid
            // JSON; neither is caught here, so the host's fallback handles both.
            var response = await this._httpClient.GetStringAsync(url).ConfigureAwait(false);
            var jObject = JObject.Parse(response);
            return new DailymotionMediaInfo(
                $"{jObject["title"]}",
                int.TryParse(jObject["duration"]?.ToString(), out var seconds) 
                    ? TimeSpan.FromSeconds(seconds) 
                    : TimeSpan.Zero,
                $"{jObject["owner.screenname"]}",
                $"{jObject["thumbnail_small_url"]}");
        }
    }
}
