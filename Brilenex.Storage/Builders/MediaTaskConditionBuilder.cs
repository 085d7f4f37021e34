using Brilenex.JsonStorage.Enums;
using Brilenex.JsonStorage.Models;
using Brilenex.MediaSources.Enums;
using Brilenex.Framework;

namespace Brilenex.Storage.Builders
{
    /// <summary>
    /// Maps an older JSON-stored download record onto the job's state and status.
    /// </summary>
    public class MediaTaskConditionBuilder : IMediaTaskConditionBuilder
    {
        public void ConvertDownloadStatus(
            JsonMediaSourceInfo jsonMediaSourceInfo,
            out Models.MediaTaskState state,
            out Models.MediaTaskStatus status
        )
        {
            // A video with a recorded error counts as an error no matter what its download
            // status is. Other sources skip this check.
            if (!jsonMediaSourceInfo.LastError.IsNullOrWhiteSpace() && jsonMediaSourceInfo.Type == MediaSourceType.Video)
            {
                state = Models.MediaTaskState.Error;
                status = Models.MediaTaskStatus.Wait;
                return;
            }

            if (jsonMediaSourceInfo.Type == MediaSourceType.Video)
            {
                switch (jsonMediaSourceInfo.DownloadStatus)
                {
                    // Downloads that were in progress, paused or queued resume as paused and
                    // waiting, not as running.
                    case DownloadStatus.Pausing:
                    case DownloadStatus.Paused:
                    case DownloadStatus.Waiting:
                    case DownloadStatus.Downloading:
                        status = Models.MediaTaskStatus.Wait;
                        state = Models.MediaTaskState.Pause;
                        break;

                    case DownloadStatus.Ready:
                        status = Models.MediaTaskStatus.Done;
                        state = Models.MediaTaskState.Ok;
                        break;

                    // Downloads that failed or lost their connection are treated as errors
                    // waiting to be retried.
                    case DownloadStatus.Error:
                    case DownloadStatus.ConnectionLost:
                        status = Models.MediaTaskStatus.Wait;
                        state = Models.MediaTaskState.Error;
                        break;

                    // Any other status is taken as a fresh waiting job.
                    default:
                        status = Models.MediaTaskStatus.Wait;
                        state = Models.MediaTaskState.Ok;
                        break;
                }
            }
            else
            {
                // Other sources, such as playlists, always start as Ok and waiting.
                status = Models.MediaTaskStatus.Wait;
                state = Models.MediaTaskState.Ok;
            }
        }
    }
}
