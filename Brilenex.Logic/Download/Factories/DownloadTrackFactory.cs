/*
 * Builds DownloadTrack instances by pairing per-call inputs (decorated media task, combined media
 * info, media source, cancellation token) with three collaborators injected once at construction,
 * so every track from one factory shares the same collaborator instances.
 */
using Brilenex.Logic.Download.Model;
using Brilenex.Logic.Workflow.Models;
using Brilenex.MediaSources;
using Brilenex.MediaSources.HttpProvider;
using Brilenex.MediaSources.Models;
using System.Threading;
using Brilenex.Logic.Download.Model.Decorators;

namespace Brilenex.Logic.Download.Factories
{
    /// <inheritdoc />
    public class DownloadTrackFactory : IDownloadTrackFactory
    {
        /// <summary>
        /// Assigned only in the constructor and passed unchanged to each created track.
        /// </summary>
        private readonly IDownloadFileHelper _downloadFileHelper;
        private readonly ICookieProvider _cookieProvider;
        private readonly IMultiPartDownloadFactory _multiPartDownloadFactory;

        /// <summary>
        /// Stores the references as given, with no null checks.
        /// </summary>
        public DownloadTrackFactory(
            IDownloadFileHelper downloadFileHelper,
            ICookieProvider cookieProvider,
            IMultiPartDownloadFactory multiPartDownloadFactory)
        {
            _downloadFileHelper = downloadFileHelper;
            _cookieProvider = cookieProvider;
            _multiPartDownloadFactory = multiPartDownloadFactory;
        }

        /// <inheritdoc />
        public DownloadTrack Create(
            MediaTaskDecoratorBase mediaTask,
            CombinedDownloadMediaInfo downloadMediaInfo,
            IMediaSource videoHost,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // Each call returns a new track with nothing cached; the token defaults to
            // CancellationToken.None, which never signals cancellation.
            return new DownloadTrack(
                mediaTask,
                downloadMediaInfo,
                videoHost,
                _downloadFileHelper,
                _cookieProvider,
                _multiPartDownloadFactory,
                cancellationToken);
        }
    }
}
