/*
 * Declares picking one YouTubeVideoDownloadInfo from a read-only collection by preferred
 * resolution, preferred audio bitrate and ConversionFormat.
 */
using System.Collections.Generic;
using Brilenex.Convert.Models;
using Brilenex.MediaSources.YouTube.Models;

namespace Brilenex.MediaSources.YouTube.Logic
{
    public interface IVideoDownloadInfoSelector
    {
        YouTubeVideoDownloadInfo Select(
            IReadOnlyCollection<YouTubeVideoDownloadInfo> infos,
            int preferredResolution,
            int preferredAudioBitrate,
            ConversionFormat format);
    }
}
