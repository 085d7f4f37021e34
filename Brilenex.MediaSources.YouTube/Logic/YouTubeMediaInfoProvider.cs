using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Framework;
using Brilenex.MediaSources.YouTube.Api;
using Brilenex.MediaSources.YouTube.Builders;
using Brilenex.MediaSources.YouTube.Exceptions;
using Brilenex.MediaSources.YouTube.Logic.Decipherers;
using Brilenex.MediaSources.YouTube.Models;
using Brilenex.MediaSources.YouTube.Parsers;
using Newtonsoft.Json.Linq;

namespace Brilenex.MediaSources.YouTube.Logic
{
    /// <summary>
    /// Reads the watch page: video details and streams come from its player response, which is
    /// asked from the player API as the Android client when the page holds none. Ciphered stream
    /// URLs get their signature from the decipherer, and every URL gets its n value decoded with
    /// the player script.
    /// </summary>
    public class YouTubeMediaInfoProvider : IYouTubeMediaInfoProvider
    {
        private const string PlayableStatus = "OK";
        private const string DefaultSignatureParameterName = "signature";
        private const string NParameterPattern = @"(?<prefix>[?&]n=)[^&]*";

        private readonly IYouTubeHttpClientFactory _youTubeHttpClientFactory;
        private readonly IYouTubeUrlBuilder _youTubeUrlBuilder;
        private readonly IYouTubeParser _youTubeParser;
        private readonly IYouTubeQueryParser _youTubeQueryParser;
        private readonly IYouTubeTrackParser _youTubeTrackParser;
        private readonly IYouTubeClientVersionProvider _youTubeClientVersionProvider;
        private readonly IYouTubeApiProvider _youTubeApiProvider;
        private readonly IDecipherer _decipherer;
        private readonly INSigDecoder _nSigDecoder;
        private readonly YouTubePageSourceCache _cache;

        public YouTubeMediaInfoProvider(
            IYouTubeHttpClientFactory youTubeHttpClientFactory,
            IYouTubeUrlBuilder youTubeUrlBuilder,
            IYouTubeParser youTubeParser,
            IYouTubeQueryParser youTubeQueryParser,
            IYouTubeTrackParser youTubeTrackParser,
            IYouTubeClientVersionProvider youTubeClientVersionProvider,
            IYouTubeApiProvider youTubeApiProvider,
            IDecipherer decipherer,
            INSigDecoder nSigDecoder)
        {
            _youTubeHttpClientFactory = youTubeHttpClientFactory;
            _youTubeUrlBuilder = youTubeUrlBuilder;
            _youTubeParser = youTubeParser;
            _youTubeQueryParser = youTubeQueryParser;
            _youTubeTrackParser = youTubeTrackParser;
            _youTubeClientVersionProvider = youTubeClientVersionProvider;
            _youTubeApiProvider = youTubeApiProvider;
            _decipherer = decipherer;
            _nSigDecoder = nSigDecoder;
            _cache = new YouTubePageSourceCache();
        }

        public event EventHandler<EventArgs<Exception>> HandledException;

        /// <summary>
        /// An unplayable video still gives its details, with the reason in ErrorMessage.
        /// </summary>
        public async Task<YouTubeMediaInfo> GetMediaInfoAsync(string id, CancellationToken cancellationToken = default(CancellationToken))
        {
            string page = await GetSourceAsync(_youTubeUrlBuilder.GetVideoUrl(id), cancellationToken).ConfigureAwait(false);
            JObject playerResponse = await GetPlayerResponseAsync(id, page, false, cancellationToken).ConfigureAwait(false);

            TryResult<YouTubeTrack> track = _youTubeTrackParser.GetTrackFromYtPlayerConfigJson(ToPlayerConfig(playerResponse));
            if (track.IsFaulted)
            {
                throw new YoutubeParseException($"Video {id}: video details not found", track.Exception);
            }

            return new YouTubeMediaInfo(
                track.Value.Title,
                track.Value.Duration,
                track.Value.Uploader,
                _youTubeUrlBuilder.GetPreviewSourceUrl(id),
                GetErrorMessage(playerResponse));
        }

        /// <summary>
        /// A stream whose URL cannot be deciphered is left out; one whose n value cannot be
        /// decoded keeps its URL as given. Both failures are raised as HandledException.
        /// </summary>
        public async Task<IReadOnlyCollection<YouTubeVideoDownloadInfo>> GetDownloadInfosAsync(string id, string cleanUrl, CancellationToken cancellationToken = default(CancellationToken))
        {
            string page = await GetSourceAsync(cleanUrl, cancellationToken).ConfigureAwait(false);
            JObject playerResponse = await GetPlayerResponseAsync(id, page, true, cancellationToken).ConfigureAwait(false);
            if (!HasStreams(playerResponse))
            {
                throw new VideoNotAvailableException(GetErrorMessage(playerResponse) ?? $"Video {id}: no streams found");
            }

            string jsRelativeUrl = _youTubeParser.GetRelativeJsUrl(page);
            var formats = playerResponse.SelectTokens("streamingData.formats[*]")
                .Concat(playerResponse.SelectTokens("streamingData.adaptiveFormats[*]"));

            var downloadInfos = new List<YouTubeVideoDownloadInfo>();
            foreach (JToken format in formats)
            {
                cancellationToken.ThrowIfCancellationRequested();

                int? itag = format.Value<int?>("itag");
                if (itag == null)
                {
                    continue;
                }

                string url = format.Value<string>("url");
                if (url.IsNullOrWhiteSpace())
                {
                    string cipher = format.Value<string>("signatureCipher") ?? format.Value<string>("cipher");
                    url = await DecipherUrlAsync(id, cipher, jsRelativeUrl).ConfigureAwait(false);
                    if (url == null)
                    {
                        continue;
                    }
                }

                url = await DecodeNAsync(id, url, jsRelativeUrl, cancellationToken).ConfigureAwait(false);
                downloadInfos.Add(YouTubeVideoDownloadInfoBuilder.Build(url, itag.Value));
            }

            return downloadInfos;
        }

        /// <summary>
        /// The page's player response is used when it has what is needed; else the player API is
        /// asked with the page's API key. The client version the page names is taken on the way.
        /// </summary>
        private async Task<JObject> GetPlayerResponseAsync(string id, string page, bool needStreams, CancellationToken cancellationToken)
        {
            YouTubePageJson pageJson = ParsePage(page);
            _youTubeClientVersionProvider.UpdateClientVersionIfNeed(pageJson.YtPlayerWebPlayerContextConfig);

            JObject pageResponse = ReadPlayerResponse(pageJson.YtPlayerConfig);
            if (pageResponse != null && (!needStreams || HasStreams(pageResponse)))
            {
                return pageResponse;
            }

            TryResult<JObject> apiResponse = await _youTubeApiProvider
                .GetPlayerInfoAsAndroidAsync(id, _youTubeParser.GetInnerTubeApiKey(page), cancellationToken)
                .ConfigureAwait(false);
            if (apiResponse.IsFaulted)
            {
                OnHandledException(apiResponse.Exception);
            }
            else if (apiResponse.Value?["videoDetails"] != null && (!needStreams || HasStreams(apiResponse.Value)))
            {
                return apiResponse.Value;
            }

            return pageResponse ?? throw new YoutubeParseException($"Video {id}: player response not found", apiResponse.Exception);
        }

        private YouTubePageJson ParsePage(string page)
        {
            TryResult<JObject> playerConfig = _youTubeParser.GetYtPlayerConfig(page);
            if (playerConfig.IsFaulted)
            {
                OnHandledException(playerConfig.Exception);
            }

            TryResult<JObject> webPlayerContextConfig = _youTubeParser.GetYtPlayerWebPlayerContextConfig(page);

            return new YouTubePageJson
            {
                YtPlayerConfig = playerConfig.IsFaulted ? null : playerConfig.Value,
                YtPlayerWebPlayerContextConfig = webPlayerContextConfig.IsFaulted ? null : webPlayerContextConfig.Value
            };
        }

        /// <summary>
        /// The player config holds the response as an object (raw_player_response) or as JSON text
        /// (ytInitialPlayerResponse).
        /// </summary>
        private static JObject ReadPlayerResponse(JObject playerConfig)
        {
            JToken response = playerConfig?.SelectTokens("$..raw_player_response").FirstOrDefault()
                              ?? playerConfig?.SelectTokens("$..ytInitialPlayerResponse").FirstOrDefault();

            return response?.Type == JTokenType.String
                ? JObject.Parse(response.ToString())
                : response as JObject;
        }

        private static JObject ToPlayerConfig(JObject playerResponse)
        {
            return new JObject(new JProperty("args", new JObject(new JProperty("raw_player_response", playerResponse))));
        }

        private static bool HasStreams(JObject playerResponse)
        {
            return playerResponse.SelectTokens("streamingData.formats[*]").Any()
                   || playerResponse.SelectTokens("streamingData.adaptiveFormats[*]").Any();
        }

        /// <summary>
        /// Null for a playable video; else the reason the site gives, or its status.
        /// </summary>
        private static string GetErrorMessage(JObject playerResponse)
        {
            string status = playerResponse.SelectToken("playabilityStatus.status")?.ToString();
            if (status.IsNullOrWhiteSpace() || status == PlayableStatus)
            {
                return null;
            }

            string reason = playerResponse.SelectToken("playabilityStatus.reason")?.ToString();
            return reason.IsNullOrWhiteSpace() ? status : reason;
        }

        /// <summary>
        /// The cipher holds the scrambled signature (s), the name of its URL parameter (sp) and the
        /// URL. The algorithms known for the video are tried first, then the ones taken from the
        /// player script. Null when both fail.
        /// </summary>
        private async Task<string> DecipherUrlAsync(string id, string cipher, string jsRelativeUrl)
        {
            IReadOnlyDictionary<string, string> cipherParameters = _youTubeQueryParser.ParseQueryString(cipher);
            cipherParameters.TryGetValue("s", out string signature);
            cipherParameters.TryGetValue("url", out string url);
            cipherParameters.TryGetValue("sp", out string signatureParameterName);
            if (signature.IsNullOrWhiteSpace() || url.IsNullOrWhiteSpace())
            {
                OnHandledException(new CipherParametersException());
                return null;
            }

            string urlFormatString = url.Replace("{", "{{").Replace("}", "}}")
                                     + (url.Contains("?") ? "&" : "?")
                                     + (signatureParameterName.IsNullOrWhiteSpace() ? DefaultSignatureParameterName : signatureParameterName)
                                     + "={0}";

            TryResult<string> result = await _decipherer.TryCorrectSignatureAsync(signature, id, urlFormatString).ConfigureAwait(false);
            if (result.IsFaulted && !jsRelativeUrl.IsNullOrWhiteSpace())
            {
                OnHandledException(result.Exception);
                result = await _decipherer.TryCorrectSignatureAsync(signature, id, jsRelativeUrl, urlFormatString).ConfigureAwait(false);
            }

            if (result.IsFaulted)
            {
                OnHandledException(result.Exception);
                return null;
            }

            return result.Value;
        }

        private async Task<string> DecodeNAsync(string id, string url, string jsRelativeUrl, CancellationToken cancellationToken)
        {
            if (!Regex.IsMatch(url, NParameterPattern) || jsRelativeUrl.IsNullOrWhiteSpace())
            {
                return url;
            }

            try
            {
                string playerScript = await GetSourceAsync(_youTubeUrlBuilder.GetUrlFromRelativePath(jsRelativeUrl), cancellationToken).ConfigureAwait(false);
                TryResult<string> nValue = await _nSigDecoder.DecodeNSigAsync(id, url, playerScript).ConfigureAwait(false);
                if (nValue.IsFaulted)
                {
                    OnHandledException(nValue.Exception);
                    return url;
                }

                return Regex.Replace(url, NParameterPattern, match => match.Groups["prefix"].Value + Uri.EscapeDataString(nValue.Value));
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception exception)
            {
                OnHandledException(exception);
                return url;
            }
        }

        /// <summary>
        /// Pages and the player script are kept for a few minutes, so the info and the links of
        /// one video need one download.
        /// </summary>
        private async Task<string> GetSourceAsync(string url, CancellationToken cancellationToken)
        {
            if (_cache.Contains(url))
            {
                return _cache.Get(url);
            }

            using (HttpClient client = _youTubeHttpClientFactory.Create())
            using (HttpResponseMessage response = await client.GetAsync(url, cancellationToken).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                string source = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                _cache.Add(url, source);
                return source;
            }
        }

        private void OnHandledException(Exception exception)
        {
            HandledException?.Invoke(this, new EventArgs<Exception>(exception));
        }
    }
}
