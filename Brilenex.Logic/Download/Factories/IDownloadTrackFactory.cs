/*
 * Contract that builds a DownloadTrack from a media task, combined download info and media source,
 * optionally cancellable.
 */
using System.Threading;
using Brilenex.Logic.Workflow.Models;
using Brilenex.MediaSources;
using Brilenex.MediaSources.Models;

namespace Brilenex.Logic.Download.Factories
{
	public interface IDownloadTrackFactory
	{
		DownloadTrack Create(MediaTaskDecoratorBase mediaTask,
			CombinedDownloadMediaInfo downloadMediaInfo,
			IMediaSource videoHost,
			CancellationToken cancellationToken = default);
	}
}
