/*
 * Fetches YouTube playlist and channel pages over HTTP, pulls the embedded initial-data JSON out
 * of the HTML with regular expressions, and builds playlists from it. PlaylistCanBeParsedAsync
 * downloads a playlist's first page and stores it in a short-lived page cache keyed by URL. The
 * title, track count and track download steps then read that page back from the cache instead of
 * fetching it again, so GetYouTubePlaylistAsync runs the check first. Further track pages come
 * from POST continuation requests that carry an API key and context scraped from the first page.
 * Network calls and the swaps of the shared HttpClient and cache mostly run under one AsyncLock;
 * both are replaced whenever the cookie provider reports a change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Brilenex.Framework;
using Brilenex.MediaSources.HttpProvider;
using Brilenex.MediaSources.YouTube.Builders;
using Brilenex.MediaSources.YouTube.Models;
using Brilenex.MediaSources.YouTube.Parsers;
using Brilenex.MediaSources.YouTube.Extensions;
using Brilenex.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Brilenex.MediaSources.YouTube.Logic
{
    public class YouTubePlaylistProvider : IYouTubePlaylistProvider, IDisposable
    {
        /// <summary>
        /// Caps the retries in GetNextContentJsonStringAsync: one first request plus up to five
        /// retries, so at most six POSTs per continuation.
        /// </summary>
        private const int NextLinkMaximumAttemptsCount = 5;

        /// <summary>
        /// Matches either window["ytInitialData"] or bare ytInitialData, allowing one optional
        /// non-word character on each side of "=". The lazy capture ends at the first "}" that is
        /// directly followed by ";". Without Singleline the object must sit on one line.
        /// </summary>
        private const string InitialDataPattern = "(?:window\\[\"ytInitialData\"\\]|ytInitialData)\\W?=\\W?(?<InitialData>{.*?});";

        /// <summary>
        /// Captures the object passed to each ytcfg.set(...) call; the lazy capture ends at the
        /// first "})".
        /// </summary>
        private const string YtConfigSetPattern = "ytcfg\\.set\\((?<config>{.*?})\\)";

        /// <summary>
        /// Captures the quoted value that follows "INNERTUBE_API_KEY"; DownloadTrackSourcesAsync
        /// returns null when nothing matches.
        /// </summary>
        private const string InnerTubeApiKeyPattern = "\\\"INNERTUBE_API_KEY\"\\s?:\\s?\"(?<ApiKey>.*?)\"";

        /// <summary>
        /// Reads the count from the first &lt;li&gt; of the pl-header-details list. For example,
        /// "&lt;li&gt;25 videos&lt;/li&gt;" gives playListSize "25".
        /// </summary>
        private const string PlaylistHeaderDetailsPattern = @"<ul\s*class\s*=\s*""\s*pl-header-details\s*""\s*>([\w\W]*?)\s*<li>((?<playListSize>[\d\s]*)\s.*)<\/li>[\w\W]*?<\/ul>";

        private const string InnerTubeContextJTokenName = "INNERTUBE_CONTEXT";

        /// <summary>
        /// At least one token with this name is what marks a JSON document as holding tracks, both
        /// for pages and for continuation responses.
        /// </summary>
        private const string TrackJTokenName = "playlistVideoRenderer";

        private const string PlaylistSidebarInfoJTokenName = "playlistSidebarPrimaryInfoRenderer";

        private const string PlaylistMetadataJTokenPath = "$.metadata.playlistMetadataRenderer";

        /// <summary>
        /// Recursive descent: yields every webCommandMetadata.url anywhere in the tree, and
        /// GetPlayListsFromPage filters them by prefix.
        /// </summary>
        private const string PlaylistUrlJTokenPath = "$..webCommandMetadata.url";

        private const string PlayAllUrlJTokenPath = "$..playAllButton.buttonRenderer.navigationEndpoint.commandMetadata.webCommandMetadata.url";

        private const string ShelfRendererJTokenPath = "$..shelfRenderer";

        private readonly ICookieProvider _cookieProvider;

        private readonly IYouTubeHttpClientFactory _youTubeHttpClientFactory;

        private readonly IYouTubeUrlBuilder _youTubeUrlBuilder;

        private readonly IYouTubeParser _youTubeParser;


        private readonly IYouTubeTrackParser _youTubeTrackParser;

        /// <summary>
        /// Guards the replacement of _client and _cache, as well as most requests sent through
        /// _client.
        /// </summary>
        private readonly AsyncLock _lock;

        /// <summary>
        /// Not readonly because OnCookieCollectionChanged replaces it with an empty cache.
        /// </summary>
        private YouTubePageSourceCache _cache;

        /// <summary>
        /// Not readonly: it is replaced on cookie changes and before each retry in
        /// GetNextContentJsonStringAsync.
        /// </summary>
        private HttpClient _client;

        #region CONSTRUCTORS

        /// <summary>
        /// Creates the HTTP client and cache eagerly. A null client factory or cookie provider
        /// fails here with NullReferenceException.
        /// </summary>
        public YouTubePlaylistProvider(
            ICookieProvider cookieProvider,
            IYouTubeHttpClientFactory youTubeHttpClientFactory, 
            IYouTubeUrlBuilder youTubeUrlBuilder,
            IYouTubeParser youTubeParser)
        {
            _cookieProvider = cookieProvider;
            _youTubeHttpClientFactory = youTubeHttpClientFactory;
            _youTubeUrlBuilder = youTubeUrlBuilder;
            _youTubeParser = youTubeParser;

            _youTubeTrackParser = new YouTubeTrackParser();
            _client = _youTubeHttpClientFactory.Create();
            _cache = new YouTubePageSourceCache();
            _lock = new AsyncLock();

            // Dispose removes this subscription again.
            _cookieProvider.CookieCollectionChanged += OnCookieCollectionChanged;
        }

        #endregion

        #region EVENT HANDLERS

        private void OnCookieCollectionChanged(object sender, EventArgs e)
        {
            // The handler returns at once; the swap runs on the thread pool once the lock is free,
            // so a request already holding the lock finishes on the old client. Exceptions thrown
            // inside this task are not observed.
            Task.Run(async() =>
            {
                using (await _lock.LockAsync().ConfigureAwait(false))
                {
                    // The previous client is disposed and replaced; every use of it runs under
                    // this lock.
                    _client.Dispose();
                    _client = _youTubeHttpClientFactory.Create();
                    // Every cached page is dropped. A playlist checked before the cookie change
                    // has no page left for the methods that read it back.
                    _cache.Dispose();
                    _cache = new YouTubePageSourceCache();
                }
            });
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Double-checked caching: the first Contains avoids taking the lock when the page is
        /// already cached. The second catches a page stored by another caller while this one was
        /// waiting.
        /// </summary>
        public async Task<bool> PlaylistCanBeParsedAsync([ValidatedNotNull] string id)
        {
            string url = _youTubeUrlBuilder.GetPlaylistUrl(id);

            string firstPage = string.Empty;

            if (!_cache.Contains(url))
            {
                using (await _lock.LockAsync().ConfigureAwait(false))
                {
                    if (!_cache.Contains(url))
                    {
                        //Wait before send
                        await WaitHelper.WaitRandomAsync().ConfigureAwait(false);

                        try
                        {
                            // On any download error firstPage stays empty, the check below returns
                            // false and nothing is cached, so the next call downloads again.
                            firstPage = await _client.GetStringAsync(url).ConfigureAwait(false);
                        }
                        catch
                        {
                            //ignored
                        }

                        if (!PageContainPlaylist(firstPage)) return false;

                        //Cache the source
                        _cache.Add(url, firstPage);
                        return true;
                    }
                }
            }

            // Cached path: the page is read and checked outside the lock.
            firstPage = _cache.Get(url);
            return PageContainPlaylist(firstPage);
        }

        /// <summary>
        /// A page qualifies only if its initial data parses, it has at least one track renderer and
        /// its metadata has a title. A playlist with no tracks therefore does not qualify.
        /// </summary>
        private bool PageContainPlaylist(string pageSource)
        {
            if (pageSource.IsNullOrWhiteSpace()) return false;

            var jobj = GetInitialDataJObject(pageSource);

            if (jobj == null) return false;

            bool isPlaylist = jobj.GetAllTokensWithName(TrackJTokenName).Any();

            if (!isPlaylist) return false;

            var playlistTitle = (string)jobj.SelectToken(PlaylistMetadataJTokenPath)?["title"];

            return playlistTitle != null;
        }

        /// <summary>
        /// The check normally hits the cache filled by an earlier call. Every failure path returns
        /// an empty string, never null.
        /// </summary>
        public async Task<string> GetYouTubePlaylistTitleAsync([ValidatedNotNull] string id)
        {
            bool canParse = await PlaylistCanBeParsedAsync(id).ConfigureAwait(false);

            if (!canParse)return string.Empty;

            string firstPage = _cache.Get(_youTubeUrlBuilder.GetPlaylistUrl(id));

            if (firstPage.IsNullOrWhiteSpace())
            {
                return string.Empty;
            }

            var jobj = GetInitialDataJObject(firstPage);

            if (jobj == null)
            {
                return string.Empty;
            }

            var playlistTitle = jobj.SelectToken(PlaylistMetadataJTokenPath);
            // For a string JValue, ToString gives the raw title text, which
            // GetYouTubePlaylistAsync later HTML-decodes.
            return playlistTitle?["title"] != null ? playlistTitle["title"].ToString() : string.Empty;
        }

        /// <summary>
        /// The lock is held across all three downloads and their random waits, so other operations
        /// on this provider wait until the scan finishes.
        /// </summary>
        public async Task<IReadOnlyCollection<string>> GetPlayListsFromPage(string url)
        {
            using (await _lock.LockAsync().ConfigureAwait(false))
            {
                var resultPlaylistUrls = new List<string>();

                // Input that is not a valid channel URL is passed whole to GetUserUrl.
                string channelUrl = YoutubeUrlValidator.IsValidChannelUrl(url)
                    ? _youTubeUrlBuilder.GetChannelUrl(YoutubeUrlValidator.GetChannelIdFromUrl(url))
                    : _youTubeUrlBuilder.GetUserUrl(url);

                var urlsToParse = new List<string>
                {
                    channelUrl,
                    channelUrl + "/videos",
                    channelUrl + "/playlists"
                };

                foreach (string currentPage in urlsToParse)
                {
                    string pageSource;

                    try
                    {
                        pageSource = await _client.GetStringAsync(currentPage).ConfigureAwait(false);
                    }
                    catch
                    {
                        // A page that fails to download is skipped, and so are its wait and its
                        // links.
                        continue;
                    }

                    var initialDataJObj = GetInitialDataJObject(pageSource);

                    if(initialDataJObj == null)
                        continue;

                    var allUrlTokens = initialDataJObj.SelectTokens(PlaylistUrlJTokenPath).ToArray();

                    //add related playlist urls
                    var relatedPlaylists = initialDataJObj.SelectTokens(ShelfRendererJTokenPath)
                        .Where(w => w.SelectTokens(PlaylistUrlJTokenPath).Any(t => t.Value<string>().IsMatchingIgnoreCase(@"videos\?view=")))
                        .SelectMany(w => w.SelectTokens(PlayAllUrlJTokenPath))
                        .Distinct();

                    // Shelves that contain a URL matching "videos?view=" contribute their play-all
                    // button URL, made absolute.
                    resultPlaylistUrls.AddRange(relatedPlaylists.Select(GetAbsoluteUrlFromRelative));

                    // On the /playlists page, links look like "/watch?v=…&list=…" and are rebuilt
                    // from the list id. On the other pages, links starting with "/playlist?list="
                    // are made absolute as they are.
                    if (currentPage.EndsWith("/playlists"))
                    {
                        var playlistUrls = allUrlTokens
                            .Where(w => w.Value<string>().StartsWith("/watch?v="))
                            .Distinct()
                            .Select(w => GetPlaylistIdFromUrl(string.Format("{0}", w)))
                            .Where(w => !w.IsNullOrWhiteSpace())
                            .Select(w =>
                                _youTubeUrlBuilder.GetPlaylistUrl(w)
                            );

                        resultPlaylistUrls.AddRange(playlistUrls);
                    }
                    else
                    {
                        //add playlist by [/playlist?list=] path
                        var allPlaylists = allUrlTokens.Where(w => w.Value<string>().StartsWith("/playlist?list=")).Distinct();

                        resultPlaylistUrls.AddRange(allPlaylists.Select(GetAbsoluteUrlFromRelative));
                    }

                    // Runs after each page, the last one included.
                    await WaitHelper.WaitRandomAsync().ConfigureAwait(false);
                }


                //Distinct playlist by Id
                resultPlaylistUrls = resultPlaylistUrls.GroupBy(YoutubeUrlValidator.GetPlaylistIdFromUrl)
                    .Select(w => w.FirstOrDefault()).ToList();

                // Holds one URL per playlist id: the first one found, in page order (main page,
                // then /videos, then /playlists).
                return resultPlaylistUrls;
            }

        }

        /// <summary>
        /// Formatting a string JValue yields its plain text, which the builder resolves against the
        /// site root.
        /// </summary>
        private string GetAbsoluteUrlFromRelative(JToken urlToken)
        {
            return _youTubeUrlBuilder.GetUrlFromRelativePath(string.Format("{0}", urlToken));
        }

        /// <summary>
        /// Order matters: the check caches the first page, and the download, title and count steps
        /// all read it back from the cache. Returns null when the check fails or no track sources
        /// are found.
        /// </summary>
        public async Task<YouTubePlayList> GetYouTubePlaylistAsync([ValidatedNotNull] string id)
        {
            var canParse = await PlaylistCanBeParsedAsync(id).ConfigureAwait(false);

            if (!canParse) return null;


            var jsonSources = await DownloadTrackSourcesAsync(id).ConfigureAwait(false);

            if (jsonSources == null || !jsonSources.Any()) return null;


            string playlistTitle = await GetYouTubePlaylistTitleAsync(id).ConfigureAwait(false);

            // The count comes from the page header, not from the downloaded tracks, so it can
            // differ from the number of parsed tracks.
            int trackCount = GetYouTubePlaylistTrackCount(id);

            var trackObjects = _youTubeTrackParser.GetTracksFromJsonSources(jsonSources).ToArray();

            var playlist = new YouTubePlayList(playlistTitle.HtmlDecode(), trackCount, trackObjects);

            return playlist;
        }

        /// <summary>
        /// For example, "/watch?v=abc&amp;list=PL1" gives "PL1". Anything after the id, such as
        /// "&amp;index=2", stays in the result. Returns empty when "&amp;list=" is missing or sits
        /// at index 0.
        /// </summary>
        internal static string GetPlaylistIdFromUrl(string url)
        {
            if (url.IsNullOrWhiteSpace()) return string.Empty;

            int listTokenStart = url.IndexOf("&list=", StringComparison.Ordinal);

            if (listTokenStart <= 0) return string.Empty;

            return url.Substring(listTokenStart + 6);
        }

        /// <summary>
        /// The HTML header pattern is tried first; when it gives 0, the first positive number among
        /// the "text" tokens under the sidebar's stats[0] is used.
        /// </summary>
        private int GetYouTubePlaylistTrackCount([ValidatedNotNull]  string id)
        {
            var firstPage = _cache.Get(_youTubeUrlBuilder.GetPlaylistUrl(id)) ?? string.Empty;

            // The cached page may have expired by now; the count is then 0.
            var trackCountMatch = Regex.Match(firstPage, PlaylistHeaderDetailsPattern, RegexOptions.IgnoreCase);

            int trackCount = 0;

            if (trackCountMatch.Success)
            {
                trackCount = GetTrackCount(trackCountMatch.Groups["playListSize"].Value);
            }

            if(trackCount > 0) return trackCount;

            var jobj = GetInitialDataJObject(firstPage);

            var playlistSidebarJToken = jobj?.GetAllTokensWithName(PlaylistSidebarInfoJTokenName).FirstOrDefault();

            if (playlistSidebarJToken != null)
            {
                var trackCounts = playlistSidebarJToken.SelectToken("stats[0]")
                    .GetAllTokensWithName("text").Select(w => GetTrackCount(w?.ToString())).Where(w => w > 0).ToArray();

                if (trackCounts.Any())
                    trackCount = trackCounts.First();
            }

            return trackCount;
        }

        /// <summary>
        /// Non-digits are dropped, so "-5" gives 5. A digit run too large for an int, such as
        /// "99999999999", fails TryParse and gives 0.
        /// </summary>
        internal static int GetTrackCount(string trackCountString)
        {
            if (trackCountString.IsNullOrWhiteSpace()) return 0;

            // Every non-digit is stripped first, so "1,234" and "1 234" parse as 1234; text with
            // no digits gives 0.
            if (!int.TryParse(Regex.Replace(trackCountString, @"\D", ""), out var trackCount))
            {
                return 0;
            }

            return trackCount;
        }

        /// <summary>
        /// Returns null unless the cached page holds tracks, an API key and an InnerTube context.
        /// Otherwise the first entry is the re-serialized initial data, followed by each
        /// continuation response in order.
        /// </summary>
        private async Task<List<string>> DownloadTrackSourcesAsync([ValidatedNotNull] string id)
        {
            var sourceList = new List<string>();

            string url = _youTubeUrlBuilder.GetPlaylistUrl(id);

            string firstPage;
            using (await _lock.LockAsync().ConfigureAwait(false))
            {
                // Only the cache read is locked. The lock is released before the continuation
                // loop, which takes it again for each request.
                firstPage = _cache.Get(url);
            }

            //Check (maybe useless here) if source contain playlist
            if (!PageContainPlaylist(firstPage))
            {
                return null;
            }

            //Get init data json
            var jObjInitialData = GetInitialDataJObject(firstPage);

            //Add if any track exist
            if (jObjInitialData == null) return null;

            bool hasTracks = jObjInitialData.GetAllTokensWithName(TrackJTokenName).Any();

            if (!hasTracks) return null;

            //Get YoutubeConfig json
            var innerTubeApiKeyPatternMatch = Regex.Match(firstPage, InnerTubeApiKeyPattern,
                RegexOptions.IgnoreCase);

            string innerTubeApiKey = innerTubeApiKeyPatternMatch.Success
                ? innerTubeApiKeyPatternMatch.Groups["ApiKey"].Value
                : string.Empty;



            var configSetMatches = Regex.Matches(firstPage, YtConfigSetPattern, RegexOptions.IgnoreCase);

            JToken innerTubeContext = null;

            // The first ytcfg.set block whose JSON parses and contains INNERTUBE_CONTEXT wins;
            // blocks that fail to parse are skipped.
            foreach (Match match in configSetMatches)
            {
                try
                {
                    var configObj = JObject.Parse(match.Groups["config"].Value);
                    var context = configObj.GetAllTokensWithName(InnerTubeContextJTokenName).FirstOrDefault();

                    if (context == null) continue;

                    innerTubeContext = context;
                    break;

                }
                catch
                {
                    //ignored
                }
            }

            // Checked only after both scans; either one missing ends the download with null.
            if (innerTubeApiKey.IsNullOrWhiteSpace()) return null;

            if (innerTubeContext == null) return null;


            sourceList.Add(jObjInitialData.ToString());

            //Load others pages
            var nextRequestData = _youTubeParser.GetLinkToNextContent(jObjInitialData, innerTubeApiKey, innerTubeContext);

            // Stops when no next link is returned, or when a response (after its retries) is empty
            // or holds no tracks.
            while (nextRequestData != null)
            {
                await WaitHelper.WaitRandomAsync().ConfigureAwait(false);

                string nextPageJson = await GetNextContentJsonStringAsync(nextRequestData, innerTubeContext).ConfigureAwait(false);

                if (nextPageJson.IsNullOrWhiteSpace() || !IsJsonContainTracks(nextPageJson))
                    break;

                sourceList.Add(nextPageJson);

                // IsJsonContainTracks has already parsed this same string successfully.
                var nextJObj = JObject.Parse(nextPageJson);

                nextRequestData = _youTubeParser.GetLinkToNextContent(nextJObj, innerTubeApiKey, innerTubeContext);
            }

            return sourceList;
        }

        /// <summary>
        /// Each failed attempt replaces the client and waits once, or twice from the third retry
        /// on. After six failing requests the last response is returned anyway, and the caller's
        /// loop then stops.
        /// </summary>
        private async Task<string> GetNextContentJsonStringAsync(YouTubeNextLinkRequestData requestParams, JToken innerTubeContext)
        {
            int attempt = 1;
            using (await _lock.LockAsync().ConfigureAwait(false))
            {
                string jsonString = await SendPostRequestAsync(requestParams, innerTubeContext).ConfigureAwait(false);
                while (!IsJsonContainTracks(jsonString) && attempt <= NextLinkMaximumAttemptsCount)
                {
                    _client.Dispose();
                    _client = _youTubeHttpClientFactory.Create();

                    await WaitHelper.WaitRandomAsync().ConfigureAwait(false);

                    if (attempt >= 3)
                    {
                        await WaitHelper.WaitRandomAsync().ConfigureAwait(false);
                    }

                    jsonString = await SendPostRequestAsync(requestParams, innerTubeContext).ConfigureAwait(false);
                    attempt++;
                }

                return jsonString;
            }
        }

        private async Task<string> SendPostRequestAsync(YouTubeNextLinkRequestData requestParams, JToken innerTubeContext)
        {
            // The continuation token and the page's InnerTube context form the body;
            // clickTrackingParams is added only when present.
            var body = new JObject {new JProperty("context", innerTubeContext), new JProperty("continuation", requestParams.NextRequestToken) };

            if (!requestParams.ClickTrackingParams.IsNullOrWhiteSpace())
            {
                body.Add(new JProperty("clickTrackingParams", requestParams.ClickTrackingParams));
            }

            var stringContent = new StringContent(body.ToString(),Encoding.UTF8, @"application/json");

            // Disposing the request also disposes its content.
            using (var request = new HttpRequestMessage(HttpMethod.Post,requestParams.NextLink) {Content = stringContent})
            {
                if (_cookieProvider.IsContainCookiesWithDomain("youtube"))
                {
                    var cookieCollection =
                        _cookieProvider.GetCookieCollection()
                            .Cast<System.Net.Cookie>()
                            .Where(w => w.Domain.IsMatchingIgnoreCase("youtube"))
                            .ToList();

                    // SAPISID is preferred; __Secure-3PAPISID is used only when no SAPISID cookie
                    // is found among the youtube-domain cookies.
                    var secureCookie = cookieCollection.FirstOrDefault(w => w.Name.IsEqualsIgnoreCase("SAPISID")) ??
                                       cookieCollection.FirstOrDefault(w => w.Name.IsEqualsIgnoreCase(@"__Secure-3PAPISID"));


                    if (secureCookie != null)
                    {
                        long time = DateTime.UtcNow.GetUnixTimeStampSeconds();

                        const string baseUrl = @"https://www.youtube.com";

                        string hash = CryptoHelper.GetSha1Hash(string.Format("{0} {1} {2}", time, secureCookie.Value, baseUrl));

                        request.Headers.Add(@"authorization", string.Format(@"SAPISIDHASH {0}_{1}", time, hash));
                    }

                }

                try
                {
                    // SendAsync does not throw on error status codes, so an error body is returned
                    // as-is and IsJsonContainTracks rejects it.
                    using (var response = await _client.SendAsync(request).ConfigureAwait(false))
                    {
                        return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    }
                }
                catch
                {
                    //ignored
                }

                // Reached only when sending or reading fails.
                return string.Empty;
            }
        }

        private bool IsJsonContainTracks(string jsonString)
        {
            if (jsonString.IsNullOrWhiteSpace()) return false;

            // Text that is not a JSON object, such as an HTML error page, holds no tracks.
            try
            {
                var allTokens = JObject.Parse(jsonString).GetAllTokensWithName(TrackJTokenName);

                return allTokens?.Any() == true;
            }
            catch (JsonReaderException)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null when the pattern does not match or the captured text is not valid JSON.
        /// </summary>
        private JObject GetInitialDataJObject(string page)
        {
            var match = Regex.Match(page, InitialDataPattern, RegexOptions.IgnoreCase);

            if (!match.Success)
            {
                return null;
            }

            try
            {
                return JObject.Parse(match.Groups["InitialData"].Value);
            }
            catch
            {
                //ignored
            }

            return null;
        }

        #endregion

        #region IDISPOSABLE

        /// <summary>
        ///     Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Unsubscribes first, so the cookie provider no longer holds a reference to this
            // instance.
            _cookieProvider.CookieCollectionChanged -= OnCookieCollectionChanged;

            _client?.Dispose();
            _cache?.Dispose();
        }

        #endregion
    }
}
