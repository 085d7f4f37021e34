/*
 * Resolves Dailymotion video URLs into metadata and a single downloadable muxed stream. Each URL
 * is checked and reduced to a video id. The id is then rebuilt into a canonical page URL, which is
 * the key for a per-instance track-info cache. Metadata comes from the API provider first, and
 * from a yt-dlp or youtube-dl lookup only if that fails; download info always comes from the ytdl
 * lookup. One async lock serializes ytdl lookups with the refresh of a temp cookie file that is
 * handed to the tools, and Dispose stops further refreshes and deletes that file.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Convert.Models;
using Brilenex.Framework;
using Brilenex.Framework.Extensions;
using Brilenex.Framework.Tasks;
using Brilenex.MediaSources.Dailymotion.Exceptions;
using Brilenex.MediaSources.Dailymotion.Providers;
using Brilenex.MediaSources.Dailymotion.Translator;
using Brilenex.MediaSources.Enums;
using Brilenex.MediaSources.Exceptions;
using Brilenex.MediaSources.HttpProvider;
using Brilenex.MediaSources.Models;
using Brilenex.MediaTypes.Enums;
using Brilenex.Ytdl;
using Brilenex.Ytdl.Exceptions;
using Brilenex.Ytdl.Model;
using Brilenex.Threading;

#endregion

namespace Brilenex.MediaSources.Dailymotion
{
    public class DailymotionHost : IMediaSource, IDisposable
    {
        #region Constant values

        private const string DefaultDownloadUrlFormat = "https://www.dailymotion.com/video/{0}";
        private const string DailymotionCookieDomainPattern = "dailymotion.com";
        private const string UrlValidationPattern = @"(?i)https?://(?:(www|touch)\.)?dailymotion\.[a-z]{2,3}/(?:(?:(?:embed|swf|#)/)?video|swf)/([^/?_\s]+)";

        #endregion

        #region Private fields

        private readonly IDailymotionMediaInfoProvider _dailymotionMediaInfoProvider;
        private readonly IYtdlWrapperFactory _ytdlWrapperFactory;
        private readonly ICookieProvider _cookieProvider;
        /// <summary>
        /// Shared by cookie-file refreshes and ytdl lookups, so a lookup never reads the cookie
        /// path while it is being swapped, and at most one lookup runs at a time.
        /// </summary>
        private readonly AsyncLock _asyncLock;
        /// <summary>
        /// Keyed by the canonical URL from GetUrlById, so different links to the same video share
        /// one entry.
        /// </summary>
        private readonly YtdlTrackInfoCache _cache;

        #endregion
        #region Implementation of IMediaSource

        public MediaSourceHostType HostType => MediaSourceHostType.Dailymotion;

        #endregion

        #region Cookies

        /// <summary>
        /// Stays empty until the first refresh, and while it is empty no --cookies argument is
        /// passed to the tools.
        /// </summary>
        private string _cookieFilePath = string.Empty;

        /// <summary>
        /// Volatile because Dispose sets it without taking the lock that the refresh runs under.
        /// </summary>
        private volatile bool _disposed;

        #endregion

        #region Constructors

        public DailymotionHost(
            IDailymotionMediaInfoProvider dailymotionMediaInfoProvider,
            IYtdlWrapperFactory ytdlWrapperFactory,
            ICookieProvider cookieProvider)
        {
            _dailymotionMediaInfoProvider = dailymotionMediaInfoProvider;
            _ytdlWrapperFactory = ytdlWrapperFactory;
            _cookieProvider = cookieProvider;
            _asyncLock = new AsyncLock();
            _cache = new YtdlTrackInfoCache();

            _cookieProvider.CookieCollectionChanged += OnCookieCollectionChanged;

            if (_cookieProvider.IsContainCookiesWithDomain(DailymotionCookieDomainPattern))
            {
                // The initial refresh runs on the thread pool and is not awaited, so a lookup that
                // wins the lock first runs without cookies.
                Task.Run(OnCookieCollectionChangedAsync);
            }
        }

        #endregion

        private void OnCookieCollectionChanged(object sender, EventArgs e)
        {
            // An event handler cannot be awaited, so the refresh is queued and its failures are
            // left to RunAndForgetSafeAsync.
            Task.Run(OnCookieCollectionChangedAsync).RunAndForgetSafeAsync();
        }

        private async Task OnCookieCollectionChangedAsync()
        {
            using (await _asyncLock.LockAsync().ConfigureAwait(false))
            {
                // The new temp file is obtained before the old one is deleted, and both steps
                // happen under the lock, so no lookup is handed a path that has just been removed.
                var cookieFilePath = _cookieProvider.GetTempFilePathForCookiesByDomain(DailymotionCookieDomainPattern);
                if (_cookieFilePath.IsSignificant())
                {
                    _cookieFilePath.RemoveFileSafe();
                }
                _cookieFilePath = cookieFilePath;
                // A refresh that ends after Dispose removes its own file.
                if (_disposed) _cookieFilePath.RemoveFileSafe();
            }
        }

        #region Implementation of IMediaSource

        public MediaSourceUrlCheckResult CheckUrl(string url)
        {
            // Null is rejected before the regex runs. Because the pattern is not anchored, a match
            // anywhere in the string counts.
            return url != null && Regex.Match(url, UrlValidationPattern, RegexOptions.CultureInvariant | RegexOptions.IgnoreCase).Success
                ? MediaSourceUrlCheckResult.Ok
                : MediaSourceUrlCheckResult.NotValid;
        }

        public string GetIdFromUrl(string url)
        {
            if (CheckUrl(url) == MediaSourceUrlCheckResult.NotValid)
            {
                throw new DailymotionException("Wrong URL");
            }
            var idMatch = Regex.Match(url, UrlValidationPattern, RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);
            if (!idMatch.Success)
            {
                throw new DailymotionException("Wrong URL");
            }
            // Group 2 is the video id, and group 1 only holds the optional www or touch prefix.
            return idMatch.Groups[2].Value;
        }

        public string GetUrlById(string id)
        {
            // Null, empty or whitespace ids throw, and any other text is inserted into the URL as
            // is.
            if (id.IsNullOrWhiteSpace())
            {
                throw new DailymotionException("Wrong id");
            }
            return string.Format(DefaultDownloadUrlFormat, id);
        }

        public string GetPlaylistUrlById(string id)
        {
            // Playlists are not built for this host, so any id gives an empty string.
            return string.Empty;
        }

        public async Task<SourceMediaInfo> GetSourceMediaInfoAsync(string url, CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                var id = GetIdFromUrl(url);
                var clearUrl = GetUrlById(id);

                try
                {
                    // Any failure from the API provider, not only an HTTP error, falls through to
                    // the ytdl lookup below.
                    var dailymotionMediaInfo = await _dailymotionMediaInfoProvider.GetMediaInfoAsync(id).ConfigureAwait(false);
                    return dailymotionMediaInfo.ToSourceMediaInfo(url);
                }
                catch (Exception)
                {
                    // A cancellation is raised before the slower fallback starts, and the outer
                    // handler rethrows it unwrapped.
                    cancellationToken.ThrowIfCancellationRequested();
                    var trackInfo = await GetTrackInfoAsync(clearUrl, cancellationToken).ConfigureAwait(false);
                    // A missing title becomes "Track <id>", and the tool's Duration is read as
                    // seconds.
                    return new SourceMediaInfo(trackInfo.Title ?? $"Track {id}", TimeSpan.FromSeconds(trackInfo.Duration), trackInfo.Uploader,
                        trackInfo.DefaultThumbnail, url);
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                // Every other failure is wrapped together with the caller's original URL,
                // including a bad URL and the fallback's own error.
                throw new MediaSourceException(url, $"{HostType} info parsing exception", e);
            }
        }

        public async Task<CombinedDownloadMediaInfo> GetDownloadMediaInfoAsync(
            string url,
            int resolution,
            int audioBitrate,
            ConversionFormat format,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                var id = GetIdFromUrl(url);
                var clearUrl = GetUrlById(id);

                var info = await GetTrackInfoAsync(clearUrl, cancellationToken).ConfigureAwait(false);
                var videoMediaInfo = SelectDownloadMediaInfo(url, info, resolution);
                // The audio slot is null because the chosen format is used as a muxed stream.
                return new CombinedDownloadMediaInfo(url, videoMediaInfo, null);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new MediaSourceException(url, $"Can't resolve {this.HostType} URL", e);
            }
        }

        public Task<string> GetRedirectedUrlAsync(string url, CancellationToken cancellationToken = default(CancellationToken))
        {
            // No redirect lookup is done for this host; an empty string is returned.
            return Task.FromResult(string.Empty);
        }

        private DownloadMediaInfo SelectDownloadMediaInfo(string url, YtdlTrackInfo ytdlTrackInfo, int resolution)
        {
            // Formats whose Id matches "http" are sorted tallest first. A request of 720 or more
            // takes the tallest format, while a lower request takes the tallest one under 720, or
            // the tallest overall if none is under 720. For example, with heights 1080, 720 and
            // 480, a request of 480 picks 480; with only 1080 and 720, it falls back to 1080.
            var isHdSelection = resolution >= 720;
            var formats = ytdlTrackInfo.Formats.Where(w => w.Id.IsMatchingIgnoreCase("http")).OrderByDescending(w => w.Height).ToArray();
            var format = formats.FirstOrDefault(w => isHdSelection || w.Height < 720) ?? formats.FirstOrDefault();
            if (format == null)
            {
                throw new DailymotionException("Can't parse track info");
            }
            var httpHeaders = new Dictionary<HttpRequestHeader, string>();
            foreach (var httpHeader in format.HttpHeaders)
            {
                // Hyphens are removed before a case-sensitive enum parse, so User-Agent maps to
                // UserAgent. A name with no matching enum member is dropped, and a later duplicate
                // overwrites an earlier one.
                if (Enum.TryParse(httpHeader.Key.Replace("-", ""), out HttpRequestHeader httpRequestHeader))
                {
                    httpHeaders[httpRequestHeader] = httpHeader.Value;
                }
            }
            return VideoFormatInfoToDownloadMediaInfo(url, format, httpHeaders);
        }

        private DownloadMediaInfo VideoFormatInfoToDownloadMediaInfo(
            string url,
            YtdlFormatInfo format,
            Dictionary<HttpRequestHeader, string> headers)
        {
            // Below 720, or with no height, the stream is labelled 480 with 96 kbps audio whatever
            // its real height. From 720 up, the real height is kept with 128 kbps, so a 360 format
            // reports 480 while a 1080 format reports 1080 and HD.
            var resolution = 480;
            var audioBitrate = 96;
            var isHd = false;
            if (format.Height >= 720)
            {
                resolution = format.Height.Value;
                audioBitrate = 128;
                isHd = true;
            }
            return new DownloadMediaInfo(url, format.Url, SourceMediaType.MuxedStream, audioBitrate, resolution, isHd, headers);
        }

        private async Task<YtdlTrackInfo> GetTrackInfoAsync(string url, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The cache is checked once without the lock for a quick hit, and again inside it,
            // because another caller may have filled the entry while this one waited.
            if (_cache.Contains(url))
            {
                return _cache.Get(url);
            }
            using (await _asyncLock.LockAsync(cancellationToken).ConfigureAwait(false))
            {
                if (_cache.Contains(url))
                {
                    return _cache.Get(url);
                }
                // yt-dlp runs first; youtube-dl is tried only if it fails. The fallback's
                // error is the one thrown.
                var result = await GetYtdlTrackInfoByConfigurationAsync(url, YtdlType.YtdlpCommunity, cancellationToken).ConfigureAwait(false);
                if (result.IsFaulted)
                {
                    result = await GetYtdlTrackInfoByConfigurationAsync(url, YtdlType.Ytdl, cancellationToken).ConfigureAwait(false);
                }
                if (result.IsFaulted)
                {
                    throw result.Exception;
                }
                // Only successful lookups are stored, so a failed URL is tried again on the next
                // call.
                _cache.Add(url, result.Value);
                return result.Value;
            }
        }

        private async Task<TryResult<YtdlTrackInfo>> GetYtdlTrackInfoByConfigurationAsync(string url, YtdlType ytdlType, CancellationToken cancellationToken)
        {
            var ytdlWrapper = _ytdlWrapperFactory.Create(ytdlType);
            // A null wrapper becomes a failed result rather than an exception, so the caller can
            // move on to the other tool type.
            if (ytdlWrapper == null)
            {
                return new YtdlException("Ytdl not initialized").ToFailedTryResult();
            }
            // The path is quoted so that spaces in it survive; with no cookie file, no extra
            // arguments are passed.
            var additionalArguments = _cookieFilePath.IsSignificant() ? $"--cookies \"{_cookieFilePath}\"" : string.Empty;
            var trackInfoResult = await ytdlWrapper.GetTrackInfoAsync(url, cancellationToken, additionalArguments).ConfigureAwait(false);
            if (trackInfoResult.IsFaulted)
            {
                // Carries the failure over into the single-track result type.
                return trackInfoResult.ChangePayload();
            }
            // Only the first returned entry is used, and an empty list is reported as a parse
            // failure.
            var trackInfo = trackInfoResult.Value.FirstOrDefault();
            return trackInfo != null
                ? trackInfo
                : new TryResult<YtdlTrackInfo>(new YtdlException("Can't parse track info"));
        }

        public void Dispose()
        {
            // After unsubscribing, later cookie changes no longer queue refreshes.
            _cookieProvider.CookieCollectionChanged -= OnCookieCollectionChanged;
            _disposed = true;
            _cookieFilePath.RemoveFileSafe();
        }

        #endregion
    }
}
