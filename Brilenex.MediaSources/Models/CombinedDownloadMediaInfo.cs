namespace Brilenex.MediaSources.Models
{
    /// <summary>
    /// The streams to download for one video: a video stream (which may carry the audio too) and
    /// a separate audio stream when the video has none. Either may be null. The page URL is taken
    /// as the hosts pass it; nothing reads it.
    /// </summary>
    public class CombinedDownloadMediaInfo
    {
        public CombinedDownloadMediaInfo(string url, DownloadMediaInfo videoStream, DownloadMediaInfo audioStream = null)
        {
            VideoStream = videoStream;
            AudioStream = audioStream;
        }

        public DownloadMediaInfo VideoStream { get; }

        public DownloadMediaInfo AudioStream { get; }
    }
}
