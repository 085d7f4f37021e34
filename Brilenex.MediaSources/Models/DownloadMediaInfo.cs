using System.Collections.Generic;
using System.Net;
using Brilenex.MediaTypes.Enums;

namespace Brilenex.MediaSources.Models
{
    /// <summary>
    /// One stream to download: its direct link, its kind, and the headers the site expects.
    /// The page URL and the HD flag are taken as the hosts pass them; nothing reads them.
    /// </summary>
    public class DownloadMediaInfo
    {
        public DownloadMediaInfo(string sourceUrl, string downloadUrl, SourceMediaType downloadType, int bitrate,
            int frameSize, bool isHd = false, IReadOnlyDictionary<HttpRequestHeader, string> downloadHttpHeaders = null)
        {
            DownloadUrl = downloadUrl;
            SourceMediaType = downloadType;
            Bitrate = bitrate;
            FrameSize = frameSize;
            DownloadHttpHeaders = downloadHttpHeaders;
        }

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

        /// <summary>
        /// Null when the download needs no extra headers.
        /// </summary>
        public IReadOnlyDictionary<HttpRequestHeader, string> DownloadHttpHeaders { get; }
    }
}
