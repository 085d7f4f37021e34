using System.Threading;
using System.Threading.Tasks;
using Brilenex.Framework;
using Brilenex.Logic.Workflow.Models;

namespace Brilenex.Logic.Download.Model
{
    /// <summary>
    /// A queued download: the task, where its result goes and the token that can cancel it.
    /// </summary>
    public class DownloadWork
    {
        public DownloadWork(MediaTaskDecoratorBase mediaTaskDecorator,
            TaskCompletionSource<TryResult<bool>> taskCompletionSource,
            CancellationToken cancellationToken)
        {
            MediaTaskDecorator = mediaTaskDecorator;
            TaskCompletionSource = taskCompletionSource;
            CancellationToken = cancellationToken;
        }

        public MediaTaskDecoratorBase MediaTaskDecorator { get; }

        public TaskCompletionSource<TryResult<bool>> TaskCompletionSource { get; }

        public CancellationToken CancellationToken { get; }
    }
}
