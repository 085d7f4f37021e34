/*
 * Chooses one YouTubeVideoDownloadInfo from a video's available streams for a requested conversion
 * format, preferred resolution and preferred audio bitrate. Audio formats try a chain of bitrate
 * queries. Video formats first try an exact resolution match with the container's source type,
 * then fall back to GetBestVideoDownloadInfo. Every candidate passes through CheckSelected, which
 * either returns it or reruns Select without that candidate. Rejected entries therefore shrink the
 * input until one is accepted, or until Select receives an empty collection and throws
 * ArgumentOutOfRangeException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brilenex.Convert.Models;
using Brilenex.Framework;
using Brilenex.Framework.Collections;
using Brilenex.MediaSources.YouTube.Exceptions;
using Brilenex.MediaSources.YouTube.Models;
using Brilenex.MediaSources.YouTube.Models.Enums;
using Brilenex.MediaTypes.Enums;

namespace Brilenex.MediaSources.YouTube.Logic
{
    public class VideoDownloadInfoSelector : IVideoDownloadInfoSelector
    {
        /// <summary>
        /// Boundary for GetBestVideoDownloadInfo: requests above it search from the preferred
        /// resolution, while requests at or below it ignore the preferred value and aim just under
        /// this limit.
        /// </summary>
        private const int LowQualityResolutionLimit = 720;
        public YouTubeVideoDownloadInfo Select(IReadOnlyCollection<YouTubeVideoDownloadInfo> infos, int preferredResolution, int preferredAudioBitrate, ConversionFormat format)
        {
            if (infos == null || infos.Count == 0)
                throw new ArgumentOutOfRangeException(nameof(infos));

            YouTubeVideoDownloadInfo result;
            if (format.IsAudio())
            {
                YouTubeVideoDownloadInfo[] audioInfos = infos.Where(s => s.AdaptiveType == AdaptiveType.Audio && s.SourceMediaType == SourceMediaType.AudioDownloadUrl && s.AudioBitrate >= 128).ToArray();

                // Takes the lowest bitrate at or above the preferred one, then the highest below
                // it, from audio-only AudioDownloadUrl entries of at least 128. Example: preferred
                // 160 with {128, 192, 256} gives 192, and with {128, 140} gives 140.
                result = audioInfos.Where(f => f.AudioBitrate >= preferredAudioBitrate).OrderBy(s => s.AudioBitrate)
                    .Concat(audioInfos.Where(s => s.AudioBitrate < preferredAudioBitrate).OrderByDescending(s => s.AudioBitrate)).FirstOrDefault();
                if (result != null)
                    return CheckSelected(result, infos, preferredResolution, preferredAudioBitrate, format);

                // The fallbacks drop the source-type and 128 filters. They try exact bitrate among
                // adaptive audio, then the next higher adaptive audio, then any entry of exact
                // bitrate, then any higher, then any lower nonzero bitrate. Among entries of any
                // adaptive type, ties go to the smallest resolution.
                result = infos.FirstOrDefault(s => s.AdaptiveType == AdaptiveType.Audio && s.AudioBitrate == preferredAudioBitrate);
                if (result != null)
                    return CheckSelected(result, infos, preferredResolution, preferredAudioBitrate, format);

                result = infos.Where(s => s.AdaptiveType == AdaptiveType.Audio && s.AudioBitrate > preferredAudioBitrate).OrderBy(s => s.AudioBitrate).FirstOrDefault();
                if (result != null)
                    return CheckSelected(result, infos, preferredResolution, preferredAudioBitrate, format);

                result = infos.Where(s => s.AudioBitrate == preferredAudioBitrate).OrderBy(s => s.Resolution).FirstOrDefault();
                if (result != null)
                    return CheckSelected(result, infos, preferredResolution, preferredAudioBitrate, format);

                result = infos.Where(s => s.AudioBitrate > preferredAudioBitrate).OrderBy(s => s.AudioBitrate).ThenBy(s => s.Resolution).FirstOrDefault();
                if (result != null)
                    return CheckSelected(result, infos, preferredResolution, preferredAudioBitrate, format);

                // A zero bitrate is left out here; HasRequiredStreams would reject it for audio
                // formats anyway.
                result = infos.Where(s => s.AudioBitrate < preferredAudioBitrate && s.AudioBitrate != 0).OrderByDescending(s => s.AudioBitrate).ThenBy(s => s.Resolution).FirstOrDefault();
                if (result != null)
                    return CheckSelected(result, infos, preferredResolution, preferredAudioBitrate, format);

                throw new YouTubeException("Failed to get download link for file");
            }

            // An exact resolution match is accepted only when its source type suits the container:
            // M3U8 for Mpeg, DownloadUrl for Mp4.
            result = infos.FirstOrDefault(s => s.AdaptiveType == AdaptiveType.Video
                && s.Resolution == preferredResolution
                && ((s.SourceMediaType == SourceMediaType.M3U8 && format == ConversionFormat.Mpeg) || (s.SourceMediaType == SourceMediaType.DownloadUrl && format == ConversionFormat.Mp4)));
            if (result != null)
                return CheckSelected(result, infos, preferredResolution, preferredAudioBitrate, format);

            // When there is no exact match, Mp4 and Mpeg look for the nearest resolution with
            // their own source type. If none exists, they jump to the Mkv case, which accepts any
            // source type.
            switch (format)
            {
                case ConversionFormat.Mp4:
                    result = GetBestVideoDownloadInfo(infos, preferredResolution, SourceMediaType.DownloadUrl);
                    if (result == null)
                        goto case ConversionFormat.Mkv;
                    return CheckSelected(result, infos, preferredResolution, preferredAudioBitrate, format);
                case ConversionFormat.Mpeg:
                    result = GetBestVideoDownloadInfo(infos, preferredResolution, SourceMediaType.M3U8);
                    if (result == null)
                        goto case ConversionFormat.Mkv;
                    return CheckSelected(result, infos, preferredResolution, preferredAudioBitrate, format);
                case ConversionFormat.Mkv:
                case ConversionFormat.Webm:
                case ConversionFormat.Mp3:
                    result = GetBestVideoDownloadInfo(infos, preferredResolution);
                    if (result != null)
                        return CheckSelected(result, infos, preferredResolution, preferredAudioBitrate, format);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(format), format, null);
            }

            throw new YouTubeException("Failed to get download link for file");
        }

        private YouTubeVideoDownloadInfo GetBestVideoDownloadInfo(IReadOnlyCollection<YouTubeVideoDownloadInfo> availableInfos, int preferredResolution, SourceMediaType? sourceMediaType = null)
        {
            var selectedInfos = !sourceMediaType.HasValue ? availableInfos.Where(s => s.Resolution != default).ToArray() : availableInfos.Where(s => s.Resolution != default && s.SourceMediaType == sourceMediaType).ToArray();
            // Above the limit, the smallest resolution at or above the preferred one wins, else
            // the largest below it. Example: preferred 1080 with {720, 1440, 2160} gives 1440, and
            // with {480, 720} gives 720.
            if (preferredResolution > LowQualityResolutionLimit)
            {
                YouTubeVideoDownloadInfo result = selectedInfos.Where(s => s.Resolution >= preferredResolution).OrderBy(s => s.Resolution).FirstOrDefault();
                if (result == null)
                    result = selectedInfos.Where(s => s.Resolution < preferredResolution).OrderByDescending(s => s.Resolution).FirstOrDefault();
                return result;
            }

            // At or below the limit, the highest resolution under 720 wins, else the lowest from
            // 720 up. Example: preferred 360 with {240, 480, 1080} gives 480, and with {1080,
            // 1440} gives 1080.
            YouTubeVideoDownloadInfo defaultResult = selectedInfos.Where(s => s.Resolution < LowQualityResolutionLimit).OrderByDescending(s => s.Resolution).FirstOrDefault();
            return defaultResult ?? selectedInfos.Where(s => s.Resolution >= LowQualityResolutionLimit).OrderBy(s => s.Resolution).FirstOrDefault();
        }

        /// <summary>
        /// A candidate is rejected if it lacks the streams the format needs or has a blank
        /// DownloadUrl. The whole selection then reruns on infos.ExceptItem(selected).
        /// </summary>
        private YouTubeVideoDownloadInfo CheckSelected(YouTubeVideoDownloadInfo selected, IReadOnlyCollection<YouTubeVideoDownloadInfo> infos, int preferredResolution, int preferredAudioBitrate, ConversionFormat format)
        {
            if (selected == null)
                throw new YouTubeException("Failed to get download link for file");

            if (!HasRequiredStreams(selected, format, infos) || selected.DownloadUrl.IsNullOrWhiteSpace())
                return Select(infos.ExceptItem(selected).ToArray(), preferredResolution, preferredAudioBitrate, format);

            return selected;
        }

        /// <summary>
        /// Audio formats require an audio bitrate above zero. For video formats, an entry missing
        /// either a resolution or an audio bitrate passes only if infos contains an adaptive audio
        /// entry; entries with both always pass.
        /// </summary>
        private static bool HasRequiredStreams(YouTubeVideoDownloadInfo selected, ConversionFormat format, IReadOnlyCollection<YouTubeVideoDownloadInfo> infos)
        {
            if (format.IsAudio())
                return selected.AudioBitrate > 0;

            if (selected.Resolution <= 0 || selected.AudioBitrate <= 0)
                return infos.Any(i => i.AdaptiveType == AdaptiveType.Audio);

            return true;
        }
    }
}
