using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Brilenex.MediaSources.Vimeo.Exceptions;
using Brilenex.MediaSources.Vimeo.Models;
using Brilenex.Framework;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Brilenex.MediaSources.Vimeo.Providers
{
    /// <summary>
    /// Scrapes the public clip page for the player config URL, then reads metadata and progressive
    /// stream entries from that config.
    /// </summary>
    public class VimeoVideoInfoProvider : IVimeoVideoInfoProvider
    {
        /// <summary>
        /// Unknown JSON fields are ignored so extra config data does not break deserialization.
        /// </summary>
        private static readonly JsonSerializerSettings VimeoJsonSerializerSettings = new JsonSerializerSettings
        {
            MissingMemberHandling = MissingMemberHandling.Ignore
        };
        
        private const string UserAgent = "Mozilla/5.0 (Windows NT 6.1; WOW64; rv:12.0) Gecko/20100101 Firefox/12.0";
        private const string Accept = "text/html,application/xhtml+xml,application/xml;q=0.9,*/*;q=0.8";
        private const string AcceptLanguage = "ru,en;q=0.8,en-us;q=0.5,uk;q=0.3";
        private const string AcceptEncoding = "gzip, deflate";

        private readonly HttpClient _httpClient;

        public VimeoVideoInfoProvider()
        {
            // Redirects are not followed automatically, and a 3xx response makes GetStringAsync
            // throw. Cookies persist across requests on this shared client.
            var handler = new HttpClientHandler
            {
                AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
                AllowAutoRedirect = false,
                UseCookies = true
            };
            _httpClient = new HttpClient(handler);
            
            // These headers are sent with every request made by this client.
            _httpClient.DefaultRequestHeaders.Add("User-Agent", UserAgent);
            _httpClient.DefaultRequestHeaders.Add("Accept", Accept);
            _httpClient.DefaultRequestHeaders.Add("Accept-Language", AcceptLanguage);
            _httpClient.DefaultRequestHeaders.Add("Accept-Encoding", AcceptEncoding);
            
            SecurityProtocolHelper.Setup();
        }

        /// <summary>
        /// Returns an empty array when the page has no config URL or the config has no progressive
        /// block; it does not throw in those cases.
        /// </summary>
        public async Task<IReadOnlyCollection<VimeoVideoDownloadInfo>> GetDownloadInfoAsync(string url)
        {
            var configUrl = await GetConfigUrlAsync(url).ConfigureAwait(false);
            if (string.IsNullOrEmpty(configUrl))
            {
                return new VimeoVideoDownloadInfo[0];
            }
            
            var configData = await _httpClient.GetStringAsync(configUrl).ConfigureAwait(false);
            if (configData == null)
            {
                return new VimeoVideoDownloadInfo[0];
            }
            
            // Takes the JSON array that follows "progressive": up to the point just before
            // },"lang". This depends on the exact key order and compact formatting of the config
            // text.
            var downloadInfoMatch = Regex.Match(configData, 
                @"(?<=""progressive"":)\[({.*})+\](?=},""lang"")", RegexOptions.CultureInvariant);
            if (downloadInfoMatch.Success)
            {
                return JsonConvert.DeserializeObject<List<VimeoVideoDownloadInfo>>(downloadInfoMatch.Value, 
                    VimeoJsonSerializerSettings);
            }

            return new VimeoVideoDownloadInfo[0];
        }
        
        /// <summary>
        /// Unlike the download path, a missing config URL or an empty or unparsable config throws
        /// VimeoException.
        /// </summary>
        public async Task<VimeoMediaInfo> GetMediaInfoAsync(string id, string url)
        {
            var configUrl = await GetConfigUrlAsync(url).ConfigureAwait(false);
            if (configUrl.IsNullOrEmpty())
            {
                throw CreateInfoException();
            }

            var response = await _httpClient.GetStringAsync(configUrl).ConfigureAwait(false);
            if (response.IsNullOrWhiteSpace())
            {
                throw CreateInfoException();
            }

            var playerConfig = JsonConvert.DeserializeObject<VimeoPlayerConfig>(response);
            if (playerConfig == null)
            {
                throw CreateInfoException();
            }
            
            // Each missing field has its own fallback: the title becomes "Video id - {id}", the
            // duration becomes zero, and the uploader and preview become empty strings.
            return new VimeoMediaInfo(playerConfig.VideoInfo?.Title ?? $"Video id - {id}", 
                TimeSpan.FromSeconds(playerConfig.VideoInfo?.Duration ?? 0), playerConfig.VideoInfo?.Owner?.Name ?? string.Empty, 
                playerConfig.VideoInfo?.Thumbnails?.Width640 ?? string.Empty);
        }

        private VimeoException CreateInfoException()
        {
            return new VimeoException("Failed get info from vimeo");
        }

        /// <summary>
        /// Returns null when the page has no clip_page_config assignment or when the
        /// player.config_url path is absent.
        /// </summary>
        private async Task<string> GetConfigUrlAsync(string url)
        {
            var webPageContent = await _httpClient.GetStringAsync(url).ConfigureAwait(false);
            if (webPageContent == null)
            {
                return null;
            }

            // Greedy match from the first "{" after clip_page_config to the last "};" on that
            // line, because "." does not cross newlines.
            var configMatch =
                Regex.Match(webPageContent, "(?<=clip_page_config.*){.*}(?=;)", RegexOptions.CultureInvariant);
            if (!configMatch.Success)
            {
                return null;
            }

            return JObject.Parse(configMatch.Value)["player"]?["config_url"]?.Value<string>();
        }
    }
}
