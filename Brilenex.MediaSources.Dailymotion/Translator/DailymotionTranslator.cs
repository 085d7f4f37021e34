/*
 * Extension methods that turn Dailymotion models into the shared media types and list candidate
 * download streams. ToSourceMediaInfo copies the metadata fields one to one. The two
 * stream-listing methods are lazy iterators that read either a quality map or M3U playlist text
 * and yield one URL with its resolution per usable entry.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Brilenex.Framework;
using Brilenex.MediaSources.Dailymotion.Models;
using Brilenex.MediaSources.Models;

#endregion

namespace Brilenex.MediaSources.Dailymotion.Translator
{
    public static class DailymotionTranslator
    {
        private static readonly string M3u8TrackInfoPattern = "^#EXT-X-STREAM-INF:.*(NAME=\"(?<quality>\\d+)\").*(PROGRESSIVE-URI=\"(?<url>.*)\").*$";

        public static SourceMediaInfo ToSourceMediaInfo(this DailymotionMediaInfo info, string url)
        {
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }

            return new SourceMediaInfo(
                info.Title,
                info.Duration,
                info.Uploader,
                info.PreviewSource,
                url);
        }

        /// <summary>
        /// Yields in ascending order 240, 380, 480, 720 and 1080, skipping lists that are null or
        /// have no matching URL; the auto list is not read. Because this is an iterator, the null
        /// check and every lookup run only when the caller enumerates.
        /// </summary>
        public static IEnumerable<DailymotionVideoDownloadInfo> ToDailymotionVideoDownloadInfos(this DailyMotionQualities qualities, string id)
        {
            if (qualities == null)
            {
                yield break;
            }
            if (qualities.Q240.TryGetUrl(id, out var url240))
            {
                yield return new DailymotionVideoDownloadInfo(url240, 240);
            }
            if (qualities.Q380.TryGetUrl(id, out var url380))
            {
                yield return new DailymotionVideoDownloadInfo(url380, 380);
            }
            if (qualities.Q480.TryGetUrl(id, out var url480))
            {
                yield return new DailymotionVideoDownloadInfo(url480, 480);
            }
            if (qualities.Q720.TryGetUrl(id, out var url720))
            {
                yield return new DailymotionVideoDownloadInfo(url720, 720);
            }
            if (qualities.Q1080.TryGetUrl(id, out var url1080))
            {
                yield return new DailymotionVideoDownloadInfo(url1080, 1080);
            }
        }

        private static bool TryGetUrl(this IEnumerable<DailyMotionQuality> qualities, string id, out string url)
        {
            // Takes the first non-blank URL that contains the id followed by .mp4, so id x7abc12
            // needs x7abc12.mp4 in the URL. A null list gives a null url and false.
            url = qualities?.FirstOrDefault(s => !s.Url.IsNullOrWhiteSpace() && s.Url.Contains(id + ".mp4"))?.Url;
            return !url.IsNullOrWhiteSpace();
        }

        public static IEnumerable<DailymotionVideoDownloadInfo> M3UToDailymotionVideoDownloadInfos(this string m3U)
        {
            if (m3U.IsNullOrWhiteSpace())
            {
                yield break;
            }
            var matches = Regex.Matches(m3U, M3u8TrackInfoPattern, RegexOptions.Multiline | RegexOptions.IgnoreCase);
            foreach (Match match in matches)
            {
                // The pattern already limits quality to digits, so TryParse fails only when the
                // number is too large for int, and that entry is then skipped.
                if (match.Success && int.TryParse(match.Groups["quality"].Value, out var resolution))
                {
                    yield return new DailymotionVideoDownloadInfo(match.Groups["url"].Value, resolution);
                }
            }
        }
    }
}
