/*
 * Resolves a channel's id or title by downloading its page, extracting the initial-data JSON
 * through IYouTubeParser and querying it with JSONPath. Every page fetch goes through
 * GetPageAsync, which holds an AsyncLock while it checks a per-URL page cache, waits a random
 * delay and downloads, so requests run one at a time. When the cookie provider reports a change,
 * the HttpClient and cache are replaced under the same lock. A fetch therefore never runs while
 * the pair is being swapped.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Framework;
using Brilenex.MediaSources.HttpProvider;
using Brilenex.MediaSources.YouTube.Builders;
using Brilenex.MediaSources.YouTube.Parsers;
using Brilenex.Threading;
using Newtonsoft.Json.Linq;

namespace Brilenex.MediaSources.YouTube.Logic
{
    public class YouTubeChannelProvider : IYouTubeChannelProvider, IDisposable
    {
        private readonly IYouTubeParser _youTubeParser;
        private readonly AsyncLock _lock;
        private readonly ICookieProvider _cookieProvider;
        private readonly IYouTubeHttpClientFactory _youTubeHttpClientFactory;
        private readonly IYouTubeUrlBuilder _youTubeUrlBuilder;
        private HttpClient _client;
        private YouTubePageSourceCache _cache;

        public YouTubeChannelProvider(IYouTubeParser youTubeParser, ICookieProvider cookieProvider, IYouTubeHttpClientFactory youTubeHttpClientFactory, IYouTubeUrlBuilder youTubeUrlBuilder)
        {
            _youTubeParser = youTubeParser;
            _cookieProvider = cookieProvider;
            _youTubeHttpClientFactory = youTubeHttpClientFactory;
            _youTubeUrlBuilder = youTubeUrlBuilder;
            _lock = new AsyncLock();
            _cache = new YouTubePageSourceCache();
            _client = _youTubeHttpClientFactory.Create(null, true);

            _cookieProvider.CookieCollectionChanged += OnCookieCollectionChanged;
        }

        /// <summary>
        /// The handler returns at once. The swap runs on a thread-pool task and waits until any
        /// in-flight GetPageAsync releases the lock.
        /// </summary>
        private void OnCookieCollectionChanged(object sender, EventArgs e)
        {
            Task.Run(async () =>
            {
                using (await _lock.LockAsync().ConfigureAwait(false))
                {
                    // The previous client is disposed and replaced; every use of it runs under
                    // this lock.
                    _client.Dispose();
                    _client = _youTubeHttpClientFactory.Create(null, true);
                    _cache.Dispose();
                    _cache = new YouTubePageSourceCache();
                }
            });
        }

        public async Task<string> GetChannelIdAsync(string channelName)
        {
            // Only handles starting with "@" are looked up. Any failure, including network or
            // parse errors, yields an empty string.
            if (channelName.IsNullOrWhiteSpace() || !channelName.StartsWith("@"))
                return string.Empty;

            try
            {
                string url = _youTubeUrlBuilder.GetUrlFromRelativePath(channelName);
                string page = await GetPageAsync(url).ConfigureAwait(false);
                JObject jObject = _youTubeParser.GetInitialDataJObject(page);

                // The recursive search under header is tried first; externalId in the channel
                // metadata is the fallback.
                string channelId = jObject.SelectTokens("$..header..channelId").FirstOrDefault()?.ToString();
                if (channelId.IsSignificant())
                    return channelId;

                channelId = jObject.SelectTokens("$..metadata.channelMetadataRenderer.externalId").FirstOrDefault()?.ToString();
                return channelId.IsSignificant() ? channelId : string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }

        public async Task<string> GetChannelTitleAsync(string id, string originalUrl, MediaSources.Enums.MediaSourceUrlCheckResult urlType = MediaSources.Enums.MediaSourceUrlCheckResult.IdFromUrl)
        {
            // IdFromUrl builds a channel URL from id; any other url type builds a user URL from
            // originalUrl and ignores id. Unlike GetChannelIdAsync, this method does not catch
            // download exceptions.
            string url = urlType == MediaSources.Enums.MediaSourceUrlCheckResult.IdFromUrl ? _youTubeUrlBuilder.GetChannelUrl(id) : _youTubeUrlBuilder.GetUserUrl(originalUrl);
            string page = await GetPageAsync(url).ConfigureAwait(false);
            return GetTitle(page);
        }

        private async Task<string> GetPageAsync(string url, CancellationToken cancellationToken = default)
        {
            using (await _lock.LockAsync(cancellationToken).ConfigureAwait(false))
            {
                if (!_cache.Contains(url))
                {
                    // The random wait and the request both run while the lock is held, so
                    // concurrent callers queue behind them.
                    await WaitHelper.WaitRandomAsync().ConfigureAwait(false);
                    string response = await _client.GetStringAsync(url).ConfigureAwait(false);
                    // Pages without a channel title are not cached and return an empty string, so
                    // a later call for the same URL downloads again.
                    if (GetTitle(response).IsNullOrWhiteSpace())
                        return string.Empty;

                    _cache.Add(url, response);
                }

                return _cache.Get(url);
            }
        }
        private string GetTitle(string page)
        {
            string channelName = string.Empty;
            try
            {
                // Any parse or query failure is swallowed, leaving the empty default.
                JToken title = _youTubeParser.GetInitialDataJObject(page).SelectToken("$..metadata.channelMetadataRenderer.title");

                if (title != null)
                    channelName = title.Value<string>();
            }
            catch
            {
            }

            return channelName;
        }

        public void Dispose()
        {
            // Unsubscribes first so later cookie changes no longer replace the client and cache.
            _cookieProvider.CookieCollectionChanged -= OnCookieCollectionChanged;
            _client?.Dispose();
            _cache?.Dispose();
        }
    }
}
