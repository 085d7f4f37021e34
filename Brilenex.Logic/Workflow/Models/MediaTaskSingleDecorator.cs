using System;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Framework;
using Brilenex.Logic.Download;
using Brilenex.Storage;
using Brilenex.Storage.Models;

namespace Brilenex.Logic.Workflow.Models
{
    /// <summary>
    /// One video or track. DownloadAsync queues it with the download provider and records how the
    /// download ended: Done, Pause when it was paused or stopped, or Error with the message.
    /// </summary>
    public class MediaTaskSingleDecorator : MediaTaskDecoratorBase
    {
        private readonly IDownloadProvider _downloadProvider;
        private CancellationTokenSource _downloadCancellation;

        public MediaTaskSingleDecorator(MediaTask mediaTask, IMediaTaskRepository mediaTaskRepository,
            IDownloadProvider downloadProvider)
            : base(mediaTask, mediaTaskRepository)
        {
            _downloadProvider = downloadProvider;
        }

        /// <summary>
        /// True while the download is queued or running.
        /// </summary>
        public bool CanPause()
        {
            return _downloadCancellation != null;
        }

        public override void Pause()
        {
            _downloadCancellation?.Cancel();
            _downloadProvider.RemoveTask(this);
        }

        public async Task<TryResult<bool>> DownloadAsync()
        {
            var cancellation = new CancellationTokenSource();
            _downloadCancellation = cancellation;

            SetErrorMessage(null);
            State = MediaTaskState.Ok;
            Status = MediaTaskStatus.Wait;

            var result = await _downloadProvider.DownloadMediaTaskAsync(this, cancellation.Token).ConfigureAwait(false);

            // When the task was queued again meanwhile, the later call records the outcome.
            if (_downloadCancellation == cancellation)
            {
                _downloadCancellation = null;

                if (!result.IsFaulted)
                {
                    Status = MediaTaskStatus.Done;
                }
                else if (result.Exception is OperationCanceledException)
                {
                    State = MediaTaskState.Pause;
                }
                else
                {
                    SetErrorMessage(result.Exception.Message);
                    State = MediaTaskState.Error;
                }
            }

            await SavedAsync().ConfigureAwait(false);

            return result;
        }
    }
}
