using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.MediaSources.Enums;
using Brilenex.MediaSources.Exceptions;
using Brilenex.MediaSources.Models;
using Brilenex.MediaSources.Vimeo.Exceptions;
using Brilenex.MediaSources.Vimeo.Models;
using Brilenex.MediaSources.Vimeo.Providers;
using Brilenex.MediaSources.Vimeo.Translators;
using Brilenex.MediaTypes.Enums;
using Brilenex.Convert.Models;
using Brilenex.Framework;

namespace Brilenex.MediaSources.Vimeo
{
    /// <summary>
    /// Media source for the video site: validates links, maps them to numeric ids and canonical
    /// page URLs, and resolves metadata and a single progressive MP4 stream.
    /// </summary>
    public class VimeoHost : IMediaSource
    {
        private const string DefaultDownloadUrlFormat = "https://vimeo.com/{0}";
        /// <summary>
        /// Verbose-mode pattern, so its whitespace is ignored. Group 1 captures "player", group 2
        /// captures "pro", and group 3 captures the numeric id. The lookahead rejects channel and
        /// album roots, review pages and on-demand pages.
        /// </summary>
        private const string UrlValidationPattern = @"(?x)
                    https?://
                        (?:
                            (?:
                                www|
                                (player)
                            )
                            \.
                        )?
                        vimeo(pro)?\.com/
                        (?!(?:channels|album)/[^/?#]+/?(?:$|[?#])|[^/]+/review/|ondemand/)
                        (?:.*?/)?
                        (?:
                            (?:
                                play_redirect_hls|
                                moogaloop\.swf)\?clip_id=
                            )?
                        (?:videos?/)?
                        ([0-9]+)
                        (?:/[\da-f]+)?
                        /?(?:[?&].*)?(?:[#].*)?$";

        private readonly IVimeoVideoInfoProvider _vimeoVideoInfoProvider;

        public MediaSourceHostType HostType => MediaSourceHostType.Video;

        public VimeoHost(IVimeoVideoInfoProvider vimeoVideoInfoProvider)
        {
            _vimeoVideoInfoProvider = vimeoVideoInfoProvider;
        }

        /// <summary>
        /// Any URL matching the pattern counts as an origin URL. A null URL is reported as
        /// Incorrect instead of throwing.
        /// </summary>
        public MediaSourceUrlCheckResult CheckUrl(string url)
        {
            if (url == null || !Regex.Match(url, UrlValidationPattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant).Success)
            {
                return MediaSourceUrlCheckResult.Incorrect;
            }

            return MediaSourceUrlCheckResult.OriginUrl;
        }

        public string GetIdFromUrl(string url)
        {
            // This check also turns a null URL into a VimeoException before Regex.Match can be
            // reached with null.
            if (CheckUrl(url) == MediaSourceUrlCheckResult.Incorrect)
            {
                throw new VimeoException("Wrong URL");
            }
            
            var match = Regex.Match(url, UrlValidationPattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            if (!match.Success)
            {
                throw new VimeoException("Wrong URL");
            }

            return match.Groups[3].Value;
        }

        public string GetUrlById(string id)
        {
            // The id must parse as an int, so ids of more than ten digits or beyond int range are
            // rejected even though the URL pattern accepts any digit run.
            if (id.IsNullOrWhiteSpace() || !int.TryParse(id, out _))
            {
                throw new VimeoException("Wrong id");
            }

            return string.Format(DefaultDownloadUrlFormat, id);
        }

        /// <summary>
        /// This host has no playlist support, so an empty string is returned.
        /// </summary>
        public string GetPlaylistUrlById(string id)
        {
            return string.Empty;
        }

        /// <summary>
        /// Cancellation passes through unchanged, and every other failure is wrapped in
        /// MediaSourceException carrying the original URL.
        /// </summary>
        public async Task<SourceMediaInfo> GetSourceMediaInfoAsync(string url, CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                var id = GetIdFromUrl(url);
                var downloadUrl = GetUrlById(id);
                
                // The provider takes the id so it can build a fallback title when the config has
                // none.
                var vimeoMediaInfo = await _vimeoVideoInfoProvider.GetMediaInfoAsync(id, downloadUrl).ConfigureAwait(false);
                // The caller's original URL is kept, not the canonical one built from the id.
                return vimeoMediaInfo.ToSourceMediaInfo(url);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new MediaSourceException(url, $"{HostType} info parsing exception", ex);
            }
        }

        public async Task<CombinedDownloadMediaInfo> GetDownloadMediaInfoAsync(string url, int resolution, int audioBitrate, ConversionFormat format, 
            CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                var id = GetIdFromUrl(url);
                var downloadUrl = GetUrlById(id);
                var videoDownloadInfos = await _vimeoVideoInfoProvider.GetDownloadInfoAsync(downloadUrl).ConfigureAwait(false);

                // Throws when the provider returned no streams, and the catch below wraps that
                // into MediaSourceException.
                var videoDownloadInfo = SelectVideoDownloadInfo(videoDownloadInfos, resolution);

                // The audio bitrate follows the resolution actually chosen, not the requested one.
                var mediaInfo = new DownloadMediaInfo(url, videoDownloadInfo.Url,
                    SourceMediaType.Mp4, GetAudioBitrate(videoDownloadInfo.Resolution), videoDownloadInfo.Resolution,
                    true);
                return new CombinedDownloadMediaInfo(url, mediaInfo);
            }
            catch (Exception ex)
            {
                throw new MediaSourceException(url, $"Can't resolve {HostType} URL", ex);
            }
        }

        /// <summary>
        /// No redirect resolution is done for this host, so an empty string is returned.
        /// </summary>
        public Task<string> GetRedirectedUrlAsync(string url, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.FromResult(string.Empty);
        }

        /// <summary>
        /// Preference order is an exact height match first, then the smallest height above the
        /// request, then the largest height below it. For heights 360, 540 and 1080, a request for
        /// 720 gets 1080 and a request for 2160 gets 1080.
        /// </summary>
        private VimeoVideoDownloadInfo SelectVideoDownloadInfo(IReadOnlyCollection<VimeoVideoDownloadInfo> infos, int preferredResolution)
        {
            if (infos == null || infos.Count == 0)
            {
                throw new ArgumentOutOfRangeException(nameof(infos));
            }

            var videoDownloadInfo = infos.FirstOrDefault(s => s.Resolution == preferredResolution);
            if (videoDownloadInfo != null)
            {
                return videoDownloadInfo;
            }

            videoDownloadInfo = infos.Where(s => s.Resolution > preferredResolution).OrderBy(s => s.Resolution).FirstOrDefault();
            if (videoDownloadInfo != null)
            {
                return videoDownloadInfo;
            }

            // With a non-empty list and neither an equal nor a greater height, at least one lower
            // height must exist, so Last() cannot throw here.
            return infos.Where(s => s.Resolution < preferredResolution).OrderBy(s => s.Resolution).Last();
        }

        /// <summary>
        /// Bounds are inclusive. For example, 240 gives 64, 360 gives 96, and 720 gives 128.
        /// </summary>
        private int GetAudioBitrate(int resolution)
        {
            if (resolution <= 270)
            {
                return 64;
            }
            
            if (resolution <= 360)
            {
                return 96;
            }

            return 128;
        }
    }
}
