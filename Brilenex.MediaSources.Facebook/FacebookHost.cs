/*
 * Resolves Facebook video URLs into media metadata and a direct download link by running yt-dlp,
 * with youtube-dl as fallback, through IYtdlWrapper instances. Public calls turn a URL into a
 * numeric id, rebuild a canonical video.php URL from it, and fetch track info through a cache.
 * Download selection then picks an m4a or mp4 format by a fixed priority chain. One AsyncLock
 * serialises ytdl lookups and refreshes of a temporary facebook.com cookie file, whose path is
 * passed to ytdl as --cookies. Short fb.watch links are recognised separately and expanded by
 * following HTTP redirects with a dedicated HttpClient, which Dispose releases along with the
 * cookie file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Caching;
using Brilenex.Convert.Models;
using Brilenex.Framework;
using Brilenex.Framework.Extensions;
using Brilenex.MediaSources.Enums;
using Brilenex.MediaSources.Exceptions;
using Brilenex.MediaSources.Facebook.Exceptions;
using Brilenex.MediaSources.HttpProvider;
using Brilenex.MediaSources.Models;
using Brilenex.MediaTypes.Enums;
using Brilenex.Threading;
using Brilenex.Ytdl;
using Brilenex.Ytdl.Exceptions;
using Brilenex.Ytdl.Model;

namespace Brilenex.MediaSources.Facebook
{
    /// <inheritdoc cref="IMediaSource" />
    public class FacebookHost : IMediaSource, IDisposable
    {
        private const string DefaultDownloadUrlFormat = "https://www.facebook.com/video.php?v={0}";

        /// <summary>
        /// User-Agent version for redirect URL
        /// </summary>
        private const string UserAgentForRedirect =
            "Mozilla/5.0 (Macintosh; Intel Mac OS X 10_10_1) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/39.0.2171.95 Safari/537.36";

        /// <summary>
        /// A track whose default extension equals one of these, ignoring case, is refused by
        /// ThrowIfTrackInfoIsLive.
        /// </summary>
        private static readonly IReadOnlyCollection<string> LiveStreamExtensions = new[] {"mpd"};

        /// <summary>
        /// Domain handed to the cookie provider both to detect Facebook cookies and to export them
        /// to a temporary file.
        /// </summary>
        private const string FacebookCookieDomainPattern = "facebook.com";

        /// <summary>
        /// Backing ytdl wrapper factory
        /// </summary>
        private readonly IYtdlWrapperFactory _ytdlWrapperFactory;

        /// <summary>
        /// Cookie provider
        /// </summary>
        private readonly ICookieProvider _cookieProvider;
        
        /// <summary>
        /// Cache for music tracks
        /// </summary>
        private readonly YtdlTrackInfoCache _cache;

        /// <summary>
        /// Async lock for concurrency
        /// </summary>
        private readonly AsyncLock _asyncLock;

        /// <summary>
        /// HTTP client for redirect URL
        /// </summary>
        private readonly HttpClient _redirectClient;

        /// <summary>
        /// Also used as the prefix of every MediaSourceException message built below.
        /// </summary>
        public MediaSourceHostType HostType => MediaSourceHostType.Facebook;
        
        
        /// <summary>
        /// Path of the exported cookie file this instance owns; empty means ytdl runs without
        /// cookies. It is read and replaced only while _asyncLock is held, except in Dispose.
        /// </summary>
        private string _facebookCookieFilePath = string.Empty;

        /// <summary>
        /// Volatile so that a refresh running on a thread-pool thread sees a Dispose made on
        /// another thread.
        /// </summary>
        private volatile bool _disposed;
        
        
        /// <summary>
        /// Constructs <see cref="FacebookHost"/>
        /// </summary>
        /// <param name="ytdlWrapperFactory">Ytdl wrapper factory <see cref="IYtdlWrapperFactory"/></param>
        /// <param name="cookieProvider">Cookie provider <see cref="ICookieProvider"/></param>
        public FacebookHost(IYtdlWrapperFactory ytdlWrapperFactory, ICookieProvider cookieProvider)
        {
            _ytdlWrapperFactory = ytdlWrapperFactory;
            _cookieProvider = cookieProvider;
            _asyncLock = new AsyncLock();
            _cache = new YtdlTrackInfoCache();
            _redirectClient = CreateHttpClientForRedirect();

            // Subscribes first and then exports any cookies already present; both paths start the
            // refresh on the thread pool, so the constructor does not wait for the lock.
            _cookieProvider.CookieCollectionChanged += OnCookieCollectionChanged;
            if (_cookieProvider.IsContainCookiesWithDomain(FacebookCookieDomainPattern))
            {
                Task.Run(OnCookieCollectionChangedAsync);
            }
        }

        private void OnCookieCollectionChanged(object sender, EventArgs e)
        {
            Task.Run(OnCookieCollectionChangedAsync);
        }
        
        /// <summary>
        /// Exports the current facebook.com cookies to a new temporary file and swaps it in,
        /// deleting the previous file. The new path is fetched before the old file is removed.
        /// Because track lookups hold the same lock, the file is never swapped while ytdl is being
        /// given its path.
        /// </summary>
        private async Task OnCookieCollectionChangedAsync()
        {
            using (await _asyncLock.LockAsync().ConfigureAwait(continueOnCapturedContext: false))
            {
                string filePath = _cookieProvider.GetTempFilePathForCookiesByDomain(FacebookCookieDomainPattern);
                // On the first refresh the path is still empty, so there is nothing to delete.
                if (_facebookCookieFilePath.IsSignificant())
                {
                    _facebookCookieFilePath.RemoveFileSafe();
                }
                _facebookCookieFilePath = filePath;
                // A refresh that ends after Dispose removes its own file.
                if (_disposed) _facebookCookieFilePath.RemoveFileSafe();
            }
        }
        
        /// <inheritdoc />
        public MediaSourceUrlCheckResult CheckUrl(string url)
        {
            // The full-URL check runs first, so a URL matching both patterns counts as Id.
            if (FacebookUrlValidator.IsValidVideoUrl(url))
            {
                return MediaSourceUrlCheckResult.Id;
            }
            if (FacebookUrlValidator.IsValidRedirectUrl(url))
            {
                return MediaSourceUrlCheckResult.RedirectUrl;
            }
            return MediaSourceUrlCheckResult.NotValid;
        }

        /// <inheritdoc />
        public string GetIdFromUrl(string url)
        {
            // A fb.watch short link passes this check as RedirectUrl but has no match in the video
            // pattern, so the next line throws for it; only full video URLs yield an id.
            if (CheckUrl(url) == MediaSourceUrlCheckResult.NotValid)
            {
                throw new FacebookException($"Wrong URL");
            }
            
            return FacebookUrlValidator.GetVideoIdFromUrl(url) ?? throw new FacebookException($"Wrong URL");
        }

        /// <inheritdoc />
        public string GetUrlById(string id)
        {
            // Any non-blank id is accepted; it is not checked to be numeric.
            if (id.IsNullOrWhiteSpace())
            {
                throw new FacebookException($"Wrong id");
            }
            
            return string.Format(DefaultDownloadUrlFormat, id);
        }

        /// <inheritdoc />
        public string GetPlaylistUrlById(string id)
        {
            // This host has no playlist URLs, so every id gives the empty string.
            return string.Empty;
        }
        
        /// <inheritdoc />
        public async Task<SourceMediaInfo> GetSourceMediaInfoAsync(string url, CancellationToken cancellationToken = default)
        {
            try
            {
                // Normalising to the video.php form lets different URLs for one video share a
                // cache entry, e.g. .../someone/videos/123 and .../watch/?v=123 both become
                // video.php?v=123.
                string id = GetIdFromUrl(url);
                string convertedUrl = GetUrlById(id);
                YtdlTrackInfo ytdlTrackInfo = await GetTrackInfoAsync(convertedUrl, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                // The title falls back to "Track {id}" when ytdl gives none, e.g. "Track 123";
                // Duration is read as seconds.
                return new SourceMediaInfo(ytdlTrackInfo.Title ?? $"Track {id}", TimeSpan.FromSeconds(ytdlTrackInfo.Duration), 
                    ytdlTrackInfo.Uploader, ytdlTrackInfo.DefaultThumbnail, url);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown unchanged so callers can tell it apart from a failure.
                throw;
            }
            catch (YtdlException e)
            {
                // The registered-users text is looked for only in the inner exception's message;
                // when it matches, the wrapped message names that cause instead of the generic
                // parsing text.
                if (e.InnerException != null && e.InnerException.Message.IsMatchingIgnoreCase("This video is only available for registered users"))
                {
                    throw new MediaSourceException(url, $"{HostType} error: This video is only available for registered users", e);
                }
                throw new MediaSourceException(url, $"{HostType} info parsing exception", e);
            }
            catch (Exception e)
            {
                // Everything else, including the FacebookException thrown for an invalid URL, is
                // wrapped with the generic message.
                throw new MediaSourceException(url, $"{HostType} info parsing exception", e);
            }
        }
        
        /// <inheritdoc />
        public async Task<CombinedDownloadMediaInfo> GetDownloadMediaInfoAsync(string url, int resolution, int audioBitrate, ConversionFormat format, CancellationToken cancellationToken = default)
        {
            try
            {
                string id = GetIdFromUrl(url);
                string convertedUrl = GetUrlById(id);
                
                YtdlTrackInfo ytdlTrackInfo = await GetTrackInfoAsync(convertedUrl, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
                // The live check comes before format selection, so an mpd stream is rejected even
                // if it also lists mp4 formats.
                ThrowIfTrackInfoIsLive(ytdlTrackInfo);
                
                // The caller's original URL, not the canonical one, is passed on and ends up in
                // the DownloadMediaInfo.
                DownloadMediaInfo mediaInfo = SelectDownloadMediaInfo(url, ytdlTrackInfo, resolution, format);

                return new CombinedDownloadMediaInfo(url, mediaInfo, null);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception e)
            {
                // Every other failure is wrapped; cancellation passes through, as in
                // GetSourceMediaInfoAsync.
                throw new MediaSourceException(url, $"Can't resolve {HostType} URL", e);
            }
        }
        
        /// <inheritdoc />
        public async Task<string> GetRedirectedUrlAsync(string url, CancellationToken cancellationToken = default)
        {
            try
            {
                // The handler follows redirects, and the response's RequestMessage is the last
                // request sent, so its RequestUri is the final address after all redirects.
                using (var response = await _redirectClient.GetAsync(url, cancellationToken).ConfigureAwait(continueOnCapturedContext: false))
                {
                    return response.RequestMessage.RequestUri.ToString();
                }
            }
            catch
            {
                // Any failure, including cancellation and use after Dispose, yields an empty
                // string instead of an exception.
                return string.Empty;
            }
        }
        
        /// <summary>
        /// Returns cached info when present; otherwise, under the lock, runs yt-dlp and then
        /// youtube-dl and caches only a success. The lock is held for the whole ytdl run, so
        /// lookups on one host run one at a time and also wait for any cookie refresh.
        /// </summary>
        private async Task<YtdlTrackInfo> GetTrackInfoAsync(string url, CancellationToken cancellationToken = default)
        {
            // Unlocked fast path; the check is repeated under the lock because another caller may
            // have filled the entry while this one waited.
            if (_cache.Contains(url))
            {
                return _cache.Get(url);
            }
            
            using (await _asyncLock.LockAsync(cancellationToken).ConfigureAwait(continueOnCapturedContext: false))
            {
                if (_cache.Contains(url))
                {
                    return _cache.Get(url);
                }

                var trackInfoResult = await GetYtdlTrackInfoByConfigurationAsync(url, YtdlType.YtdlpCommunity, cancellationToken).ConfigureAwait(false);
                if (trackInfoResult.IsFaulted)
                {
                    // yt-dlp is tried first; youtube-dl is tried only when it faults, and its
                    // result replaces the first one.
                    trackInfoResult = await GetYtdlTrackInfoByConfigurationAsync(url, YtdlType.Ytdl, cancellationToken).ConfigureAwait(false);
                }

                if (trackInfoResult.IsFaulted)
                {
                    // Only the second failure is rethrown, so the yt-dlp exception
                    // is lost when both fail.
                    throw trackInfoResult.Exception;
                }
                // Failures are not cached, so the next call for the same URL runs ytdl again.
                _cache.Add(url, trackInfoResult.Value);
                return trackInfoResult.Value;
            }
        }

        /// <summary>
        /// Runs one ytdl variant and reduces its output to a single track, turning a missing
        /// wrapper, a ytdl failure or an empty result into a faulted result rather than an
        /// exception, so the caller can try the other variant.
        /// </summary>
        private async Task<TryResult<YtdlTrackInfo>> GetYtdlTrackInfoByConfigurationAsync(string url, YtdlType ytdlType, CancellationToken cancellationToken)
        {
            IYtdlWrapper ytdlWrapper = _ytdlWrapperFactory.Create(ytdlType);
            if (ytdlWrapper == null)
            {
                return new YtdlException("Ytdl not initialized").ToFailedTryResult();
            }
            
            // The path is quoted so that a temporary path with spaces stays one argument.
            string additionalArguments = _facebookCookieFilePath.IsSignificant() ? $"--cookies \"{_facebookCookieFilePath}\"" : string.Empty;
            TryResult<IReadOnlyCollection<YtdlTrackInfo>> result = await ytdlWrapper.GetTrackInfoAsync(url, cancellationToken, additionalArguments).ConfigureAwait(continueOnCapturedContext: false);
            if (result.IsFaulted)
            {
                return result.ChangePayload();
            }
            
            // When ytdl returns several entries only the first is used; an empty list becomes a
            // faulted "Can't parse track info" result.
            YtdlTrackInfo trackInfo = result.Value.FirstOrDefault();
            return trackInfo ?? new TryResult<YtdlTrackInfo>(new YtdlException("Can't parse track info"));
        }

        private static void ThrowIfTrackInfoIsLive(YtdlTrackInfo trackInfo)
        {
            // For example, a default extension of MPD equals mpd ignoring case and throws;
            // GetDownloadMediaInfoAsync then wraps the FacebookException.
            if (LiveStreamExtensions.Any(w => trackInfo.DefaultExt.IsEqualsIgnoreCase(w)))
            {
                throw new FacebookException($"Unsupported live stream format");
            }
        }

        /// <summary>
        /// Picks one format: an m4a for audio output when one exists, otherwise an mp4 from the
        /// priority chain below. resolution only chooses between HD and SD, e.g. 1080 and 720 count
        /// as HD and 480 as SD.
        /// </summary>
        private DownloadMediaInfo SelectDownloadMediaInfo(string url, YtdlTrackInfo ytdlTrackInfo, int resolution, ConversionFormat format)
        {
            bool isHd = resolution >= 720;

            var formats = ytdlTrackInfo.Formats.ToArray();
                
            // Audio output with no m4a format falls through to the video choice below.
            if (format.IsAudio())
            {
                YtdlFormatInfo audioTrack = formats.FirstOrDefault(w => w.Ext.IsEqualsIgnoreCase("m4a"));
                if (audioTrack != null)
                {
                    // Bitrate and resolution here are fixed labels chosen by isHd, not read from
                    // the m4a format.
                    if (!isHd)
                    {
                        return new DownloadMediaInfo(url, audioTrack.Url, SourceMediaType.Video, 96, 480);
                    }
                    return new DownloadMediaInfo(url, audioTrack.Url, SourceMediaType.Video, 128, 720, true);
                }
            }

            // tracks keeps mp4 formats where none of container, format note or id matches "dash".
            var tracks = formats
                .Where(w => !w.Container.IsMatchingIgnoreCase("dash"))
                .Where(w => !w.FormatNote.IsMatchingIgnoreCase("dash"))
                .Where(w => !w.Id.IsMatchingIgnoreCase("dash"))
                .Where(w => w.Ext.IsEqualsIgnoreCase("mp4")).ToArray();
                
            // dashTracks keeps every mp4 format, dash or not, so it also holds all of tracks. The
            // chain below takes the first non-null step; the "_src" step and the two fallbacks at
            // the end ignore isHd. For example, an SD request with no id matching "sd_src" or
            // "_src" takes a format in tracks whose id matches "sd" before any dash format.
            var dashTracks = formats
                .Where(w => w.Ext.IsEqualsIgnoreCase("mp4")).ToArray();
                
                
            
            // PRIORITIES
            YtdlFormatInfo trackInfo =
                GetTrackMatchById(tracks, isHd ? "hd_src" : "sd_src") ??                                // hd_src / sd_src
                GetTrackMatchById(tracks, "_src") ??                                                    // _src
                GetTrackMatchById(tracks, isHd ? "hd" : "sd") ??                                        // hd / sd
                GetTrackMatchById(dashTracks, isHd ? "dash_hd_src_no_ratelimit" : "dash_sd_src_no_ratelimit") ??
                GetTrackMatchById(dashTracks, isHd ? "dash_hd_src" : "dash_sd_src") ??                  // dash_hd_src  / dash_sd_src
                GetTracksSortedByResolution(dashTracks, isHd).FirstOrDefault() ??                       // dashTracks with proper resolution
                tracks.FirstOrDefault() ??                                                              // First in tracks
                dashTracks.FirstOrDefault();                                                            // First in dashTracks

            // Reached only when there is no mp4 format at all, since the last step takes the first
            // of every mp4 format.
            if (trackInfo == null)
            {
                throw new FacebookException("Can't parse track info");
            }

            return VideoFormatInfoToDownloadMediaInfo(url, trackInfo);
        }

        private YtdlFormatInfo GetTrackMatchById(IEnumerable<YtdlFormatInfo> tracks, string pattern)
        {
            // Matching ignores case; null when no id matches.
            return tracks.FirstOrDefault(w => w.Id.IsMatchingIgnoreCase(pattern));
        }

        /// <summary>
        /// Builds the list for the sorted step. For HD it holds heights of 720 and up in descending
        /// order, then heights from 1 to 719 descending; for SD only the latter. Heights of 0 or
        /// below are left out. E.g. heights 1080, 360, 720, 0, 480 give 1080, 720, 480, 360 for HD
        /// and 480, 360 for SD.
        /// </summary>
        private IReadOnlyCollection<YtdlFormatInfo> GetTracksSortedByResolution(IReadOnlyCollection<YtdlFormatInfo> tracks, bool isHd)
        {
            var result = new List<YtdlFormatInfo>();
            
            if (isHd)
            {
                result.AddRange(tracks.Where(w => w.Height >= 720).OrderByDescending(w => w.Height));
            }
            result.AddRange(tracks.Where(w => w.Height is < 720 and > 0).OrderByDescending(w => w.Height));
            
            return result;
        }
        
        /// <summary>
        /// Labels the choice by its id alone: an id matching "hd" gives 720 and 128 with the HD
        /// flag, anything else gives 480 and 96, whatever the format's height. E.g. a 1080-high
        /// format picked by the sorted step whose id does not match "hd" is labelled 480.
        /// </summary>
        private DownloadMediaInfo VideoFormatInfoToDownloadMediaInfo(string url, YtdlFormatInfo format)
        {
            int resolution = 480;
            int bitrate = 96;
            bool isHd = false;
            if (format.Id.IsMatchingIgnoreCase("hd"))
            {
                resolution = 720;
                bitrate = 128;
                isHd = true;
            }
            return new DownloadMediaInfo(url, format.Url, SourceMediaType.Video, bitrate, resolution, isHd);
        }
        
        /// <summary>
        /// Creates <see cref="HttpClient"/> for redirect URL
        /// </summary>
        private HttpClient CreateHttpClientForRedirect()
        {
            // Redirects are followed automatically, and the fixed User-Agent is sent with every
            // request.
            var httpClient = new HttpClient(new HttpClientHandler { AllowAutoRedirect = true });
            httpClient.DefaultRequestHeaders.UserAgent.ParseAdd(UserAgentForRedirect);
            return httpClient;
        }
        
        public void Dispose()
        {
            // Unsubscribes before the file is removed, so a late change event cannot make a new
            // file; a refresh already queued may still run, and removes its file itself.
            _cookieProvider.CookieCollectionChanged -= OnCookieCollectionChanged;
            _disposed = true;
            
            _facebookCookieFilePath.RemoveFileSafe();
            // Later GetRedirectedUrlAsync calls fail inside its catch and return an empty string.
            _redirectClient.Dispose();
        }
    }
}
