/*
 * Declares the mapping from a stored JSON media source to a task state and status pair, returned
 * through two out parameters.
 */
using Brilenex.JsonStorage.Models;

namespace Brilenex.Storage.Builders
{
    public interface IMediaTaskConditionBuilder
    {
        void ConvertDownloadStatus(
            JsonMediaSourceInfo jsonMediaSourceInfo,
            out Models.MediaTaskState state,
            out Models.MediaTaskStatus status
        );
    }
}
