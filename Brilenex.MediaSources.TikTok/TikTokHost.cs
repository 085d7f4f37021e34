/*
 * Recognizes TikTok links, normalizes them to a canonical user-and-video address, and turns them
 * into media metadata and download details. Short and mobile links are first followed by an
 * auto-redirecting HTTP client, and a mobile link's numeric id is then resolved to a full address
 * through the embed endpoint's author URL. Track data comes from a ytdl wrapper, tried with the
 * Ytdl type and then with the community ytdlp type. Results are cached per canonical URL under one
 * async lock with a re-check, so a URL filled while a caller waits is read from the cache instead
 * of being fetched again.
 */
#nullable enable
using Brilenex.Caching;
using Brilenex.Framework;
using Brilenex.Framework.Extensions;
using Brilenex.MediaSources.Enums;
using Brilenex.MediaSources.Exceptions;
using Brilenex.MediaSources.TikTok.Api.Response;
using Brilenex.MediaSources.TikTok.Exceptions;
using Brilenex.MediaSources.Models;
using Brilenex.Threading;
using Brilenex.Ytdl;
using Brilenex.Ytdl.Exceptions;
using Brilenex.Ytdl.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Convert.Models;

namespace Brilenex.MediaSources.TikTok
{
    public class TikTokHost : IMediaSource
    {
        #region consts

        private const string DefaultVideoOldUrlFormat = "https://www.tiktok.com/video/{0}";
        private const string DefaultVideoUrlFormat = "https://www.tiktok.com/@{0}/video/{1}";

        private const string DefaultUserUrlFormat = "https://www.tiktok.com/@{0}";

        /// <summary>
        /// Sent as the User-Agent header on every redirect-following request.
        /// </summary>
        private const string UserAgentForRedirect = "Mozilla/5.0 (Macintosh; Intel Mac OS X 10_10_1) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/39.0.2171.95 Safari/537.36";

        private const string UrlVideoValidationPattern = @"(?:https?:\/\/|\/\/)?(?:(?:www|v[a-z]{1})+\.)?tiktok\.com\/@(?<user>.\w.+)\/video\/(?<videoId>\d+)";

        /// <summary>
        /// Unanchored, so every canonical video link also matches this profile pattern; CheckUrl
        /// tests the video pattern first for that reason.
        /// </summary>
        private const string UrlUserValidationPattern = @"(?:https?:\/\/|\/\/)?(?:(?:www|v[a-z]{1})+\.)?tiktok\.com\/@[\w.-]+";

        /// <summary>
        /// Matches mobile links such as m.tiktok.com/v/987.html and captures only the numeric id;
        /// no user is present, so such links need the embed lookup to become canonical.
        /// </summary>
        private const string UrlMobileVideoPattern = @"(?:https?:\/\/|\/\/)?m.tiktok\.com\/(?:v|video)\/(?<videoId>\d+)";

        /// <summary>
        /// Host prefix is "v" plus one letter and the code needs at least nine word characters,
        /// e.g. vm.tiktok.com/ABCdef123/; the code itself is never read.
        /// </summary>
        private const string UrlShortPattern = @"(?:https?:\/\/|\/\/)?(?:v[a-z])\.tiktok\.com\/(\w{9,})\/?"; // Only video

        #endregion

        private readonly IYtdlWrapperFactory _ytdlWrapperFactory;

        private readonly ITikTokProvider _tikTokProvider;

        /// <summary>
        /// Keyed by canonical video URL; read and written only inside GetTrackInfoAsync.
        /// </summary>
        private readonly YtdlTrackInfoCache _cache;

        /// <summary>
        /// One lock for all URLs, so ytdl lookups in this instance run one at a time.
        /// </summary>
        private readonly AsyncLock _asyncLock;

        /// <summary>
        /// Reused for every redirect lookup; it follows redirects and sends the desktop User-Agent.
        /// </summary>
        private readonly HttpClient _redirectClient;

        public MediaSourceHostType HostType => MediaSourceHostType.TikTok;

        public TikTokHost(IYtdlWrapperFactory ytdlWrapperFactory, ITikTokProvider tikTokProvider)
        {
            SecurityProtocolHelper.Setup();
            _ytdlWrapperFactory = ytdlWrapperFactory;
            _tikTokProvider = tikTokProvider;
            // Each host instance gets its own cache and lock, so two instances share neither.
            _cache = new YtdlTrackInfoCache();
            _asyncLock = new AsyncLock();
            _redirectClient = CreateHttpClientForRedirect();
        }

        #region IMediaSource implementation

        public MediaSourceUrlCheckResult CheckUrl(string url)
        {
            // Order matters: video links also match the user pattern. Short and mobile links
            // report NeedRedirect so GetRedirectedUrlAsync can turn them into canonical links.
            if (IsValidVideoUrl(url)) return MediaSourceUrlCheckResult.Track;
            // Profile links are recognized but not treated as tracks, so they report Unknown like
            // unrelated links.
            if (IsValidUserUrl(url)) return MediaSourceUrlCheckResult.Unknown;
            return IsValidRedirectUrl(url) ? MediaSourceUrlCheckResult.NeedRedirect : MediaSourceUrlCheckResult.Unknown;
        }

        public string GetIdFromUrl(string url)
        {
            var trimmedUrl = url.Trim();

            // The canonical form is tried first, then the mobile form; e.g. "m.tiktok.com/v/987"
            // fails the first and yields "987".
            var matchDefault = Regex.Match(trimmedUrl, UrlVideoValidationPattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            if (matchDefault.Success)
            {
                return matchDefault.Groups["videoId"].Value;
            }

            var matchMobile = Regex.Match(trimmedUrl, UrlMobileVideoPattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            if (matchMobile.Success)
            {
                return matchMobile.Groups["videoId"].Value; // Not using groups user
            }

            // Short links and all other forms end here, since they carry no id until redirected.
            throw new TikTokException("Wrong URL");
        }

        public string GetUrlById(string id)
        {
            // Only all-digit ids pass, e.g. "123" is accepted while "@bob" or "12a" throw before
            // any network call.
            if (id.IsNullOrWhiteSpace() || !Regex.IsMatch(id, @"^\d+$"))
            {
                throw new TikTokException("Wrong id");
            }

            // Blocks the calling thread until the embed lookup finishes; the awaits inside already
            // use ConfigureAwait(false), so they don't need the caller's context to resume.
            var result = GetUrlByIdAsync(id).ConfigureAwait(false).GetAwaiter().GetResult();

            // GetUrlByIdAsync returns an empty string for any embed failure, so an empty result is
            // reported as a wrong id.
            if (result.IsNullOrWhiteSpace())
            {
                throw new TikTokException("Wrong id");
            }

            return result;
        }

        public string GetPlaylistUrlById(string id)
        {
            return string.Format(DefaultUserUrlFormat, id.TrimStart('@'));
        }

        public async Task<SourceMediaInfo> GetSourceMediaInfoAsync(string url, CancellationToken cancellationToken = default)
        {
            try
            {
                // Throws TikTokException for anything but canonical or mobile links; the catch
                // below wraps it.
                var id = GetIdFromUrl(url);

                // A mobile link passes the id step but yields an empty clear URL, because only the
                // canonical pattern builds one, so it fails here.
                var clearUrl = GetClearVideoUrl(url);

                if (clearUrl.IsNullOrWhiteSpace())
                {
                    throw new System.Exception("Can't parse link");
                }

                var trackInfo = await GetTrackInfoAsync(clearUrl, cancellationToken).ConfigureAwait(false); // Need clear url for get by ytdl

                // Duration is read as seconds, e.g. 15 gives 00:00:15.
                return new SourceMediaInfo(
                    title: GetTitle(id, trackInfo),
                    duration: TimeSpan.FromSeconds(trackInfo.Duration),
                    authorName: trackInfo.Uploader,
                    thumbnailUrl: trackInfo.DefaultThumbnail,
                    clearUrl:  clearUrl);
            }
            catch (OperationCanceledException)
            {
                // Cancellation is rethrown unwrapped; every other exception becomes a
                // MediaSourceException carrying the input URL and the cause.
                throw;
            }
            catch (System.Exception e)
            {
                throw new MediaSourceException(url, $"{HostType} info parsing exception", e);
            }
        }

        /// <summary>
        /// Get full title (full user content title or auto title)
        /// </summary>
        private string GetTitle(string id, YtdlTrackInfo trackInfo)
        {
            // Without a ytdl title the fallback is "Track <id>", e.g. id 42 gives "Track 42".
            var defaultTitle = trackInfo.Title ?? $"Track {id}";

            // The description is appended only when the title repeats the uploader name (ignoring
            // case) and a description exists; e.g. title "Clip" with uploader "bob" stays "Clip".
            if (!defaultTitle.IsEqualsIgnoreCase(trackInfo.Uploader) || trackInfo.Description.IsNullOrWhiteSpace())
            {
                // Use default title if not equals or description is empty
                return defaultTitle;
            }

            // We split on '#'. Hashtag in TikTok - info for user, description - adding by author
            var descriptionWithoutTag = trackInfo.Description.Split('#')[0].Trim();

            // E.g. title "bob" and description "my cat #funny" give "bob my cat"; "#funny" alone gives "bob".
            return descriptionWithoutTag.Length == 0 ? defaultTitle : $"{defaultTitle} {descriptionWithoutTag}";
        }


        public async Task<CombinedDownloadMediaInfo> GetDownloadMediaInfoAsync(string url, int resolution, int audioBitrate, ConversionFormat format, CancellationToken cancellationToken = default)
        {
            try
            {
                // Only canonical links pass; short or mobile links fail with "Can't parse link"
                // unless they were redirected first.
                var clearUrl = GetClearVideoUrl(url);

                if (clearUrl.IsNullOrWhiteSpace())
                {
                    throw new System.Exception("Can't parse link");
                }

                var trackInfo = await GetTrackInfoAsync(clearUrl, cancellationToken).ConfigureAwait(false);

                // resolution only sets the HD flag and the reported numbers, not which format is
                // picked.
                var downloadInfo = SelectDownloadMediaInfo(clearUrl, trackInfo, resolution);

                return new CombinedDownloadMediaInfo(clearUrl, downloadInfo);
            }
            catch (OperationCanceledException)
            {
                // As in GetSourceMediaInfoAsync, cancellation passes through and other errors are
                // wrapped with the input URL.
                throw;
            }
            catch (System.Exception e)
            {
                throw new MediaSourceException(url, $"Can't resolve {HostType} URL", e);
            }
        }

        /// <summary>
        /// Follows redirects, then turns a mobile intermediate link into a full video link
        /// through the embed endpoint; otherwise returns the followed URL unchanged.
        /// </summary>
        public async Task<string> GetRedirectedUrlAsync(string url, CancellationToken cancellationToken)
        {
            // Gives an empty string when the request fails for any reason other than a requested
            // cancellation.
            var checkUrl = await GetRedirectedUrlInternalAsync(url, cancellationToken).ConfigureAwait(false);

            // A redirect that already lands on a canonical link needs no embed lookup.
            if (IsValidVideoUrl(checkUrl))
            {
                return checkUrl;
            }

            // Only a mobile video link carries an id here; any other followed URL, including the
            // empty string a failed request returns, is returned as it is.
            var idFromIntermediate = IsValidUrl(checkUrl, UrlMobileVideoPattern) ? GetIdFromUrl(checkUrl) : string.Empty;

            if (IsValidRedirectUrl(checkUrl) && !idFromIntermediate.IsNullOrWhiteSpace())
            {
                var urlById = await GetUrlByIdAsync(idFromIntermediate, cancellationToken).ConfigureAwait(false); // Parse from embed API
                if (!urlById.IsNullOrWhiteSpace())
                {
                    return urlById; // Got video direct url
                }
            }

            // If the embed lookup fails, the mobile link itself comes back, and CheckUrl still
            // reports it as NeedRedirect.
            return checkUrl;
        }

        #endregion

        private async Task<string> GetUrlByIdAsync(string id, CancellationToken cancellationToken = default)
        {
            var url = string.Format(DefaultVideoOldUrlFormat, id); // Need for sending request

            var result = await _tikTokProvider.GetEmbedInfoAsync(url, cancellationToken).ConfigureAwait(false);
            // A faulted lookup becomes an empty string, which GetUrlById and GetRedirectedUrlAsync
            // both read as "not resolved".
            if (result.IsFaulted)
            {
                return string.Empty;
            }

            // AuthorUrl contains user
            return result.Value.AuthorUrl.TrimEnd('/') + "/video/" + id;
        }

        private async Task<string> GetRedirectedUrlInternalAsync(string url, CancellationToken cancellationToken = default)
        {
            // The exception filter catches every failure unless cancellation was requested; in
            // that case the exception propagates to the caller.
            try
            {
                // With auto-redirect on, the response's RequestMessage is the last request sent,
                // so its URI is the address after all hops; the status code is not checked.
                using (var responseMessage = await _redirectClient.GetAsync(url, cancellationToken).ConfigureAwait(false))
                {
                    return responseMessage.RequestMessage.RequestUri.ToString();
                }
            }
            catch when (!cancellationToken.IsCancellationRequested)
            {
                return String.Empty; // Not need detail
            }
        }

        private HttpClient CreateHttpClientForRedirect()
        {
            // Redirect following is switched on here so GetAsync follows each hop and the final
            // URI can be read from the response.
            var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = true });
            client.DefaultRequestHeaders.UserAgent.ParseAdd(UserAgentForRedirect);
            return client;
        }

        private async Task<YtdlTrackInfo> GetTrackInfoAsync(string url, CancellationToken cancellationToken = default)
        {
            // Fast path without the lock for URLs already cached.
            if (_cache.Contains(url))
            {
                return _cache.Get(url);
            }

            using (await _asyncLock.LockAsync(cancellationToken).ConfigureAwait(false))
            {
                // Re-checked after acquiring, because another caller may have filled this URL
                // while this one waited.
                if (_cache.Contains(url))
                {
                    return _cache.Get(url);
                }

                // Ytdl is tried first; on any fault, including a wrapper the factory can't create,
                // the community ytdlp build is tried.
                var resultInfo = await GetYtdlTrackInfoByConfigurationAsync(url, YtdlType.Ytdl, cancellationToken)
                    .ConfigureAwait(false);

                if (resultInfo.IsFaulted)
                {
                    resultInfo = await GetYtdlTrackInfoByConfigurationAsync(url, YtdlType.YtdlpCommunity, cancellationToken)
                        .ConfigureAwait(false);
                }
                
                if (resultInfo.IsFaulted)
                {
                    // Only the second attempt's exception surfaces; the callers wrap it in
                    // MediaSourceException.
                    throw resultInfo.Exception;
                }

                // Only successes are cached, so a failed URL runs ytdl again on the next call.
                _cache.Add(url, resultInfo.Value);

                return resultInfo.Value;
            }
        }
     
        private async Task<TryResult<YtdlTrackInfo>> GetYtdlTrackInfoByConfigurationAsync(
            string url,
            YtdlType ytdlType,
            CancellationToken cancellationToken)
        {
            var ytdl = _ytdlWrapperFactory.Create(ytdlType);
            // A missing wrapper becomes a failed result instead of an exception, so
            // GetTrackInfoAsync can move on to the next ytdl type.
            if (ytdl is null)
            {
                return new YtdlException("Ytdl not initialized").ToFailedTryResult();
            }

            TryResult<IReadOnlyCollection<YtdlTrackInfo>> result = await ytdl
                .GetTrackInfoAsync(url, cancellationToken)
                .ConfigureAwait(false);

            if (result.IsFaulted)
            {
                return result.ChangePayload();
            }

            // Only the first returned track is used; an empty list becomes a "Can't parse track
            // info" failure.
            var trackInfo = result.Value.FirstOrDefault();
            return trackInfo is null
                ? new TryResult<YtdlTrackInfo>(new YtdlException("Can't parse track info"))
                : new TryResult<YtdlTrackInfo>(trackInfo);
        }

        private DownloadMediaInfo SelectDownloadMediaInfo(string url, YtdlTrackInfo ytdlTrackInfo, int resolution)
        {
            // E.g. 720 and 1080 count as HD, while 480 does not.
            var isHd = resolution >= 720;

            var formats = ytdlTrackInfo.Formats.ToArray();

            // The tallest format wins whatever resolution is asked for, e.g. heights 540 and 1024
            // give the 1024 one; an empty format list leaves null.
            var selectedInfo = formats.OrderByDescending(w => w.Height)?.FirstOrDefault()
                ?? formats.FirstOrDefault(); // If can't find hd

            // Reached when ytdl reports no formats at all.
            if (selectedInfo == null)
            {
                throw new TikTokException("Can't parse track info");
            }

            // Need detect headers
            var headers = new Dictionary<HttpRequestHeader, string>();
            foreach (var httpHeader in selectedInfo.HttpHeaders)
            {
                // Names are matched to HttpRequestHeader after dropping hyphens, e.g. "User-Agent"
                // becomes UserAgent; matching is case-sensitive, so "user-agent" and custom names
                // without an enum member are skipped.
                if (Enum.TryParse(httpHeader.Key.Replace("-", ""), out HttpRequestHeader headerKey))
                {
                    headers[headerKey] = httpHeader.Value; // If one header with dublicate name, it replaced on latest
                }
            }

            // The HD flag only selects fixed reported values, 96 and 480 here or 128 and 720
            // below; the download URL is the same tallest format either way.
            if (!isHd)
            {
                return new DownloadMediaInfo(
                    sourceUrl: url,
                    downloadUrl: selectedInfo.Url,
                    downloadType: MediaTypes.Enums.SourceMediaType.Video,
                    bitrate: 96,
                    frameSize: 480,
                    isHd: false,
                    downloadHttpHeaders: headers);
            }

            return new DownloadMediaInfo(
                sourceUrl: url,
                downloadUrl: selectedInfo.Url,
                downloadType: MediaTypes.Enums.SourceMediaType.Video,
                bitrate: 128,
                frameSize: 720,
                isHd: true,
                downloadHttpHeaders: headers);
        }

        private bool IsValidVideoUrl(string url) => IsValidUrl(url, UrlVideoValidationPattern);

        private bool IsValidUserUrl(string url) => IsValidUrl(url, UrlUserValidationPattern);

        /// <summary>
        /// Short links and mobile links both have to be followed before they give a canonical link.
        /// </summary>
        private bool IsValidRedirectUrl(string url) => IsValidUrl(url, UrlShortPattern) || IsValidUrl(url, UrlMobileVideoPattern);

        private string GetClearVideoUrl(string url)
        {
            var match = Regex.Match(url, UrlVideoValidationPattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant); // Need get username and video id
            if (!match.Success)
            {
                return string.Empty;
            }

            var userName = match.Groups["user"].Value;
            // Kept as a Group; string.Format writes out its captured text.
            var videoId = match.Groups["videoId"];

            return string.Format(DefaultVideoUrlFormat, userName, videoId);
        }

        /// <summary>
        /// Blank input is rejected before matching; the patterns are unanchored, so a link embedded
        /// in longer text also matches.
        /// </summary>
        private bool IsValidUrl(string url, string pattern) => !url.IsNullOrWhiteSpace() && Regex.IsMatch(url, pattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
    }
}
