using System.Threading;
using System.Threading.Tasks;
using Brilenex.Framework;
using Brilenex.Logic.Workflow.Models;

namespace Brilenex.Logic.Download
{
	/// <summary>
	/// Queue of media tasks to download. How many run at once follows the licence and the free
	/// downloads left.
	/// </summary>
	public interface IDownloadProvider
	{
		Task<TryResult<bool>> DownloadMediaTaskAsync(MediaTaskDecoratorBase mediaTask, CancellationToken cancellationToken = default);

		void RemoveTask(MediaTaskDecoratorBase mediaTask);

		void StopProvider();
	}
}
