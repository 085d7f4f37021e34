/*
 * Immutable description of one downloadable stream, held in readonly fields. The full constructor
 * stores all five values as given. The URL-only constructor fills the rest with AdaptiveType.None,
 * SourceMediaType.Unknown and zero for bitrate and resolution. That gives a debugger display such
 * as Unknown_None_0p_0kbps.
 */
using System.Diagnostics.CodeAnalysis;
using Brilenex.MediaSources.YouTube.Models.Enums;
using Brilenex.MediaTypes.Enums;

namespace Brilenex.MediaSources.YouTube.Models
{
    [ExcludeFromCodeCoverage]
    [System.Diagnostics.DebuggerDisplay("{SourceMediaType}_{AdaptiveType}_{Resolution}p_{AudioBitrate}kbps")]
    public class YouTubeVideoDownloadInfo
    {
        public readonly string DownloadUrl;
        public readonly SourceMediaType SourceMediaType;
        public readonly int AudioBitrate;
        public readonly int Resolution;
        public readonly AdaptiveType AdaptiveType;

        public YouTubeVideoDownloadInfo(string downloadUrl, SourceMediaType sourceMediaType, int audioBitrate, int resolution, AdaptiveType adaptiveType)
        {
            DownloadUrl = downloadUrl;
            SourceMediaType = sourceMediaType;
            AudioBitrate = audioBitrate;
            Resolution = resolution;
            AdaptiveType = adaptiveType;
        }

        public YouTubeVideoDownloadInfo(string downloadUrl)
        {
            DownloadUrl = downloadUrl;
            AdaptiveType = AdaptiveType.None;
            SourceMediaType = SourceMediaType.Unknown;
            AudioBitrate = default;
            Resolution = default;
        }
    }
}
