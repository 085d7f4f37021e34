using System.Threading;
using System.Threading.Tasks;
using Brilenex.Convert.Models;
using Brilenex.MediaSources.Enums;
using Brilenex.MediaSources.Models;

namespace Brilenex.MediaSources
{
    /// <summary>
    /// A site the program downloads from.
    /// </summary>
    public interface IMediaSource
    {
        MediaSourceHostType HostType { get; }

        /// <summary>
        /// Tells whether and how this host handles the URL; see <see cref="MediaSourceUrlCheckResult"/>.
        /// </summary>
        MediaSourceUrlCheckResult CheckUrl(string url);

        string GetIdFromUrl(string url);

        Task<SourceMediaInfo> GetSourceMediaInfoAsync(string url, CancellationToken cancellationToken = default);

        /// <summary>
        /// The streams to download for the requested resolution, audio bitrate and target format.
        /// </summary>
        Task<CombinedDownloadMediaInfo> GetDownloadMediaInfoAsync(string url, int resolution, int audioBitrate,
            ConversionFormat format, CancellationToken cancellationToken = default);

        /// <summary>
        /// Resolves a short or redirecting link to the URL it leads to.
        /// </summary>
        Task<string> GetRedirectedUrlAsync(string url, CancellationToken cancellationToken = default);
    }
}
