/*
 * Resolves Instagram post URLs into media metadata and a direct download URL by running a yt-dlp
 * or youtube-dl wrapper against a canonical post URL. Every public lookup validates the URL with
 * one regex, extracts the post id, rebuilds the canonical URL and fetches track info through a
 * per-instance cache. A single AsyncLock is shared by uncached lookups and by the cookie refresh,
 * so the temp cookie file cannot be swapped or removed while a lookup holding the lock is using
 * its path. Cookie changes from the provider are handled on background tasks that install a fresh
 * file path.
 */
using Brilenex.Caching;
using Brilenex.Convert.Models;
using Brilenex.Framework;
using Brilenex.Framework.Extensions;
using Brilenex.MediaSources.Enums;
using Brilenex.MediaSources.Exceptions;
using Brilenex.MediaSources.HttpProvider;
using Brilenex.MediaSources.Instagram.Exceptions;
using Brilenex.MediaSources.Models;
using Brilenex.MediaTypes.Enums;
using Brilenex.Threading;
using Brilenex.Ytdl;
using Brilenex.Ytdl.Exceptions;
using Brilenex.Ytdl.Model;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace Brilenex.MediaSources.Instagram
{
    public class InstagramHost : IMediaSource
    {
        private const string CookieDomainPattern = "instagram.com";
        private const string DefaultDownloadUrlFormat = "https://www.instagram.com/p/{0}/";
        /// <summary>
        /// The pattern is unanchored, so it matches inside a longer string; the id group stops at
        /// the first '/', '?', '#' or '&amp;'.
        /// </summary>
        private const string UrlValidationPattern = @"(?<url>https?://(?:www\.)?instagram\.com/p/(?<id>[^/?#&]+))";
        private readonly IYtdlWrapperFactory _ytdlWrapperFactory;
        private readonly ICookieProvider _cookieProvider;
        private readonly YtdlTrackInfoCache _cache;
        private readonly AsyncLock _asyncLock;

        /// <summary>
        /// While empty, no cookies option is passed to the wrapper; the field is only written while
        /// _asyncLock is held.
        /// </summary>
        private string _instagramCookieFilePath = string.Empty;

        public MediaSourceHostType HostType => MediaSourceHostType.Instagram;

        /// <summary>
        /// Constructor base
        /// </summary>
        public InstagramHost(IYtdlWrapperFactory ytdlWrapperFactory, ICookieProvider cookieProvider)
        {
            _ytdlWrapperFactory = ytdlWrapperFactory;
            _cookieProvider = cookieProvider;
            _asyncLock = new AsyncLock();
            _cache = new YtdlTrackInfoCache();

            _cookieProvider.CookieCollectionChanged += OnCookieCollectionChanged;
            if (_cookieProvider.IsContainCookiesWithDomain(CookieDomainPattern))
            {
                // When matching cookies already exist at construction, the file is prepared in the
                // background without waiting for a change event, and the lock orders this with any
                // lookup already started.
                _ = Task.Run(OnCookieCollectionChangedAsync);
            }
        }

        private void OnCookieCollectionChanged(object sender, EventArgs e)
        {
            // Runs on a separate task so raising the provider's event does not wait for the lock.
            _ = Task.Run(OnCookieCollectionChangedAsync);
        }

        private async Task OnCookieCollectionChangedAsync()
        {
            using (await _asyncLock.LockAsync().ConfigureAwait(false))
            {
                // The new path is fetched before the old file is removed, and the removal happens
                // only inside the lock, so a wrapper run that was given the old path keeps it
                // until that run finishes.
                var cookieFilePath = _cookieProvider.GetTempFilePathForCookiesByDomain(CookieDomainPattern);
                if (_instagramCookieFilePath.IsSignificant())
                {
                    _instagramCookieFilePath.RemoveFileSafe();
                }

                _instagramCookieFilePath = cookieFilePath;
            }
        }

        /// <summary>
        /// Check URL
        /// </summary>
        public MediaSourceUrlCheckResult CheckUrl(string url)
        {
            if (url is null)
            {
                // Null is reported as unsupported rather than throwing, which lets GetIdFromUrl
                // turn a null URL into an InstagramException.
                return MediaSourceUrlCheckResult.Unsupported;
            }

            var match = Regex.Match(url, UrlValidationPattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            return match.Success ? MediaSourceUrlCheckResult.Supported : MediaSourceUrlCheckResult.Unsupported;
        }

        /// <summary>
        /// Get resource id from URL
        /// </summary>
        public string GetIdFromUrl(string url)
        {
            if (CheckUrl(url) == MediaSourceUrlCheckResult.Unsupported)
            {
                throw new InstagramException("Wrong URL");
            }

            var match = Regex.Match(url, UrlValidationPattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            if (match.Success == false)
            {
                throw new InstagramException("Wrong URL");
            }

            return match.Groups["id"].Value;
        }

        /// <summary>
        /// Gets the url by ID.
        /// </summary>
        public string GetUrlById(string id)
        {
            if (id.IsNullOrWhiteSpace())
            {
                throw new InstagramException("Wrong id");
            }

            return string.Format(DefaultDownloadUrlFormat, id);
        }

        public string GetPlaylistUrlById(string id)
        {
            // An empty string is returned for any id.
            return string.Empty;
        }

        /// <summary>
        /// Get source media info.
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <returns>Source media info</returns>
        /// <exception cref="MediaSourceException"></exception>
        public async Task<SourceMediaInfo> GetSourceMediaInfoAsync(string url, CancellationToken cancellationToken = default)
        {
            try
            {
                var id = GetIdFromUrl(url);
                var metaUrl = GetUrlById(id);

                var trackInfo = await GetTrackInfoAsync(metaUrl, cancellationToken).ConfigureAwait(false);
                // The title falls back to "Track " plus the id when the wrapper gives none, and
                // Duration is read as seconds.
                return new SourceMediaInfo(trackInfo.Title ?? ($"Track {id}"), TimeSpan.FromSeconds(trackInfo.Duration), trackInfo.Uploader, trackInfo.DefaultThumbnail, url);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown unwrapped so callers can tell it apart from failures,
                // all of which become MediaSourceException.
                throw;
            }
            catch (YtdlException e)
            {
                // A wrapper failure whose inner message matches the registered-users text gets a
                // dedicated message, and any other wrapper error gets the generic parsing message.
                if (e.InnerException != null && e.InnerException.Message.IsMatchingIgnoreCase("This video is only available for registered users"))
                {
                    throw new MediaSourceException(url, $"{HostType} error: This video is only available for registered users", e);
                }

                throw new MediaSourceException(url, $"{HostType} info parsing exception", e);
            }
            catch (Exception e)
            {
                throw new MediaSourceException(url, $"{HostType} info parsing exception", e);
            }
        }

        /// <summary>
        /// Get download media info
        /// </summary>
        /// <param name="url">The URL</param>
        /// <param name="resolution">Resolution</param>
        /// <param name="audioBitrate">Audio bitrate</param>
        /// <param name="format">Conversion format</param>
        /// <returns>Download media info</returns>
        /// <exception cref="MediaSourceException"></exception>
        public async Task<CombinedDownloadMediaInfo> GetDownloadMediaInfoAsync(string url, int resolution, int audioBitrate, ConversionFormat format, CancellationToken cancellationToken = default)
        {
            try
            {
                var id = GetIdFromUrl(url);
                var metaUrl = GetUrlById(id);

                var trackInfo = await GetTrackInfoAsync(metaUrl, cancellationToken).ConfigureAwait(false);
                // The requested resolution only decides the HD choice for m4a audio and is not
                // used to rank video formats.
                var downloadInfo = SelectDownloadMediaInfo(url, trackInfo, resolution, format);
                // As in the info method, cancellation passes through and every other failure is
                // wrapped in MediaSourceException.
                return new CombinedDownloadMediaInfo(url, downloadInfo, null);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new MediaSourceException(url, $"Can't resolve {HostType} URL", e);
            }
        }

        /// <summary>
        /// Results are cached under the canonical URL with a double check: the first check skips
        /// the lock on a hit, and the second catches a result stored by another caller while this
        /// one waited.
        /// </summary>
        private async Task<YtdlTrackInfo> GetTrackInfoAsync(string url, CancellationToken cancellationToken = default)
        {
            if (_cache.Contains(url))
            {
                return _cache.Get(url);
            }

            // Holding the lock for the whole wrapper run makes uncached lookups of this instance
            // run one at a time and keeps the cookie path stable until the run ends.
            using (var _ = await _asyncLock.LockAsync(cancellationToken).ConfigureAwait(false))
            {
                if (_cache.Contains(url))
                {
                    return _cache.Get(url);
                }

                // yt-dlp is tried first and youtube-dl only if yt-dlp fails. If both fail, the
                // youtube-dl error is the one thrown; the yt-dlp error is dropped. Failed results
                // are never cached, so a later call retries.
                var ytdlInfoResult = await GetYtdlTrackInfoByConfigurationAsync(url, YtdlType.YtdlpCommunity, cancellationToken).ConfigureAwait(false);
                if (ytdlInfoResult.IsFaulted)
                {
                    ytdlInfoResult = await GetYtdlTrackInfoByConfigurationAsync(url, YtdlType.Ytdl, cancellationToken).ConfigureAwait(false);
                }

                if (ytdlInfoResult.IsFaulted)
                {
                    throw ytdlInfoResult.Exception;
                }

                _cache.Add(url, ytdlInfoResult.Value);
                return ytdlInfoResult.Value;
            }
        }

        private async Task<TryResult<YtdlTrackInfo>> GetYtdlTrackInfoByConfigurationAsync(string url, YtdlType ytdlType, CancellationToken cancellationToken)
        {
            // A null wrapper becomes a failed result instead of an exception, so GetTrackInfoAsync
            // can still fall back to the other wrapper type.
            var ytdlWrapper = _ytdlWrapperFactory.Create(ytdlType);
            if (ytdlWrapper is null)
            {
                return new YtdlException("Ytdl not initialized").ToFailedTryResult();
            }

            // The path is quoted so a temp path containing spaces stays a single argument.
            var additionalOptionsParam = _instagramCookieFilePath.IsSignificant() ? $"--cookies \"{_instagramCookieFilePath}\"" : string.Empty;
            var playlistInfoResult = await ytdlWrapper.GetTrackInfoAsync(url, cancellationToken, additionalOptionsParam).ConfigureAwait(false);
            if (playlistInfoResult.IsFaulted)
            {
                return playlistInfoResult.ChangePayload();
            }

            // Only the first entry of the returned list is used; an empty list becomes a "Can't
            // parse track info" failure.
            var ytdlInfo = playlistInfoResult.Value.FirstOrDefault();
            return ytdlInfo is not null ? ytdlInfo : new TryResult<YtdlTrackInfo>(new YtdlException("Can't parse track info"));
        }

        private DownloadMediaInfo SelectDownloadMediaInfo(string url, YtdlTrackInfo ytdlTrackInfo, int resolution, ConversionFormat format)
        {
            // Example: a resolution of 720 or 1080 sets needHd, while 480 leaves it false.
            var needHd = resolution >= 720;
            var formats = ytdlTrackInfo.Formats.ToArray();

            // For audio formats the first m4a entry is used directly; when there is none,
            // selection falls through to the mp4 rules below.
            if (format.IsAudio())
            {
                var m4aFormat = formats.FirstOrDefault(w => w.Ext.IsEqualsIgnoreCase("m4a"));
                if (m4aFormat is not null)
                {
                    // Below 720 the m4a entry is passed with 96 and 480; at 720 and above it is
                    // passed with 128, 720 and the HD flag set.
                    if (!needHd)
                    {
                        return new DownloadMediaInfo(url, m4aFormat.Url, SourceMediaType.Video, 96, 480, false);
                    }

                    return new DownloadMediaInfo(url, m4aFormat.Url, SourceMediaType.Video, 128, 720, true);
                }
            }

            // Non-dash mp4 entries are preferred: an entry is dropped when its container, format
            // note or id matches "dash".
            var mp4Formats = formats
                .Where(w => !w.Container.IsMatchingIgnoreCase("dash"))
                .Where(w => !w.FormatNote.IsMatchingIgnoreCase("dash"))
                .Where(w => !w.Id.IsMatchingIgnoreCase("dash"))
                .Where(w => w.Ext.IsEqualsIgnoreCase("mp4"))
                .ToArray();
            var allMp4Formats = formats.Where(w => w.Ext.IsEqualsIgnoreCase("mp4")).ToArray();
            // Without a non-dash mp4, the first mp4 of any kind is taken; list order alone decides
            // which one.
            var selectedFormat = mp4Formats.FirstOrDefault() ?? allMp4Formats.FirstOrDefault();
            if (selectedFormat is null)
            {
                // GetDownloadMediaInfoAsync wraps this exception into a MediaSourceException.
                throw new InstagramException("Cannot get download url");
            }

            return VideoFormatInfoToDownloadMediaInfo(url, selectedFormat);
        }

        private DownloadMediaInfo VideoFormatInfoToDownloadMediaInfo(string url, YtdlFormatInfo format)
        {
            // Missing dimensions default to 640 wide by 360 high, which never counts as HD.
            var height = format.Height ?? 360;
            var width = format.Width ?? 640;

            var isHd = false;
            var maxBitrate = 96;

            // HD means either side exceeds 720: 1080x1920 gives HD with 128, while exactly 720x720
            // stays non-HD with 96.
            if (height > 720 || width > 720)
            {
                isHd = true;
                maxBitrate = 128;
            }

            // The width, not the height, is passed after the bitrate.
            return new DownloadMediaInfo(url, format.Url, SourceMediaType.Video, maxBitrate, width, isHd);
        }

        public Task<string> GetRedirectedUrlAsync(string url, CancellationToken cancellationToken = default)
        {
            // A completed task holding an empty string is returned for every URL, with no request
            // made.
            return Task.FromResult(string.Empty);
        }
    }
}
