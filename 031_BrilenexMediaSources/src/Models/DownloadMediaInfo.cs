using System.Collections.Generic;
using System.Net;
using Brilenex.MediaTypes.Enums;

namespace Brilenex.MediaSources.Models
{
    /// <summary>
    /// One stream to download: its direct link, its kind, and the headers the site expects.
    /// </summary>
    public class DownloadMediaInfo
    {
        public DownloadMediaInfo(string sourceUrl, string downloadUrl, SourceMediaType downloadType, int bitrate,
            int frameSize, bool isHd = false, IReadOnlyDictionary<HttpRequestHeader, string> downloadHttpHeaders = null)
        {
            SourceUrl = sourceUrl;
            DownloadUrl = downloadUrl;
            SourceMediaType = downloadType;
            Bitrate = bitrate;
            FrameSize = frameSize;
            IsHd = isHd;
            DownloadHttpHeaders = downloadHttpHeaders;
        }

        /// <summary>
        /// The page URL the stream was found for.
        /// </summary>
        public string SourceUrl { get; }

        public string DownloadUrl { get; }

        public SourceMediaType SourceMediaType { get; }

        /// <summary>
        /// Audio bitrate in kbps.
        /// </summary>
        public int Bitrate { get; }

        /// <summary>
        /// Frame height (width for some hosts) in pixels.
        /// </summary>
        public int FrameSize { get; }

        public bool IsHd { get; }

        /// <summary>
        /// Null when the download needs no extra headers.
        /// </summary>
        public IReadOnlyDictionary<HttpRequestHeader, string> DownloadHttpHeaders { get; }
    }
}
