/*
 * Declares asynchronous, cancellable retrieval of a YouTubeMediaInfo by id and of a read-only
 * YouTubeVideoDownloadInfo collection by id and clean URL, plus an event whose EventArgs carries
 * an Exception.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Framework;
using Brilenex.MediaSources.YouTube.Models;

namespace Brilenex.MediaSources.YouTube.Logic
{
    public interface IYouTubeMediaInfoProvider
    {
        /// <summary>
        /// Subscribers receive the Exception wrapped in EventArgs of Exception.
        /// </summary>
        event EventHandler<EventArgs<Exception>> HandledException;

        Task<YouTubeMediaInfo> GetMediaInfoAsync(
            string id,
            CancellationToken cancellationToken = default(CancellationToken));

        Task<IReadOnlyCollection<YouTubeVideoDownloadInfo>> GetDownloadInfosAsync(
            string id,
            string cleanUrl,
            CancellationToken cancellationToken = default(CancellationToken));
    }
}
