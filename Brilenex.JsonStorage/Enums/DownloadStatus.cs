/*
 * Lists the download states that each stored item's Status field is read into by name.
 */
namespace Brilenex.JsonStorage.Enums
{
    public enum DownloadStatus
    {
        Initialized,
        Waiting,
        Downloading,
        Pausing,
        Paused,
        Canceling,
        Canceled,
        DownloadCompleted,
        Converting,
        Ready,
        ConnectionLost,
        Error,
        Initializing
    }
}
