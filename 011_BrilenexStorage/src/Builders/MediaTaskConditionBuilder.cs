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
            // A media file with a recorded error counts as an error no matter what its download
            // status is. Non-file sources skip this check.
            if (!jsonMediaSourceInfo.LastError.IsNullOrWhiteSpace() && jsonMediaSourceInfo.Type == MediaSourceType.MediaFile)
            {
                state = Models.MediaTaskState.Error;
                status = Models.MediaTaskStatus.Wait;
                return;
            }

            if (jsonMediaSourceInfo.Type == MediaSourceType.MediaFile)
            {
                switch (jsonMediaSourceInfo.DownloadStatus)
                {
                    // Downloads that were in progress or queued resume as paused and waiting, not
                    // as running.
                    case DownloadStatus.Stopping:
                    case DownloadStatus.Stopped:
                    case DownloadStatus.ToDownload:
                    case DownloadStatus.Downloading:
                        status = Models.MediaTaskStatus.Wait;
                        state = Models.MediaTaskState.Pause;
                        break;

                    case DownloadStatus.Downloaded:
                        status = Models.MediaTaskStatus.Done;
                        state = Models.MediaTaskState.Ok;
                        break;

                    // Downloads that need checking or that cannot use multi-chunk download are
                    // treated as errors waiting to be retried.
                    case DownloadStatus.ToCheck:
                    case DownloadStatus.MultiChunksProhibited:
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
                // Non-file sources, such as playlists, always start as Ok and waiting.
                status = Models.MediaTaskStatus.Wait;
                state = Models.MediaTaskState.Ok;
            }
        }
    }
}
