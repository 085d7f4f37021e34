using System;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Framework;
using Brilenex.Logic.Download.Model;
using Brilenex.Logic.Workflow.Models;

namespace Brilenex.Logic.Download
{
	/// <summary>
	/// Queue of media tasks to download. How many run at once follows the licence and the free
	/// downloads left.
	/// </summary>
	public interface IDownloadProvider
	{
		event EventHandler<DownloadQueueChangedEventArgs> DownloadQueueChanged;

		int GetTotalDownloadsCount();

		Task<TryResult<bool>> DownloadMediaTaskAsync(MediaTaskDecoratorBase mediaTask, CancellationToken cancellationToken = default);

		/// <summary>
		/// Removes waiting work only; a running download goes on.
		/// </summary>
		void RemoveTask(MediaTaskDecoratorBase mediaTask);

		void StopProvider();
	}
}
