using System;

namespace Brilenex.Logic.Download.Model
{
    /// <summary>
    /// Temp files of the downloaded streams (null for a stream the task did not have) and the
    /// failure, if any.
    /// </summary>
    public class DownloadTrackResult
    {
        public DownloadTrackResult(string videoStreamTempPath, string audioStreamTempPath, Exception exception)
        {
            VideoStreamTempPath = videoStreamTempPath;
            AudioStreamTempPath = audioStreamTempPath;
            Exception = exception;
        }

        public string VideoStreamTempPath { get; }

        public string AudioStreamTempPath { get; }

        public Exception Exception { get; }
    }
}
