// Stand-in for the Toqe.Downloader package (not served by the NuGet registry here): the range and
// event types the callers name. Own code with the package's namespaces and type names.
using System;

namespace Toqe.Downloader.Business.Contract
{
    /// <summary>
    /// A run of bytes of the remote file: Start is the first byte, End the last one.
    /// </summary>
    public class DownloadRange
    {
        public DownloadRange(long start, long length)
        {
            Start = start;
            Length = length;
        }

        public long Start { get; }

        public long Length { get; set; }

        public long End => Start + Length - 1;
    }
}

namespace Toqe.Downloader.Business.Contract.Events
{
    /// <summary>
    /// One block of data: Count bytes of Data belong at Offset of the remote file. Data is reused
    /// after the handlers return.
    /// </summary>
    public class DownloadDataReceivedEventArgs : EventArgs
    {
        public DownloadDataReceivedEventArgs(byte[] data, long offset, int count)
        {
            Data = data;
            Offset = offset;
            Count = count;
        }

        public byte[] Data { get; }

        public long Offset { get; }

        public int Count { get; }
    }

    /// <summary>
    /// FileSize is -1 when the server did not tell it. AlreadyDownloadedSize is what is kept of
    /// the ranges handed in (0 when the server cannot resume and the download starts over).
    /// </summary>
    public class DownloadStartedEventArgs : EventArgs
    {
        public DownloadStartedEventArgs(long fileSize, long alreadyDownloadedSize)
        {
            FileSize = fileSize;
            AlreadyDownloadedSize = alreadyDownloadedSize;
        }

        public long FileSize { get; }

        public long AlreadyDownloadedSize { get; }
    }

    public class DownloadCancelledEventArgs : EventArgs
    {
        public DownloadCancelledEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }

    public class DownloadDelegates
    {
        public delegate void DownloadDataReceivedHandler(DownloadDataReceivedEventArgs args);

        public delegate void DownloadStartedHandler(DownloadStartedEventArgs args);

        public delegate void DownloadCompletedHandler(EventArgs args);

        public delegate void DownloadStoppedHandler(EventArgs args);

        public delegate void DownloadCancelledHandler(DownloadCancelledEventArgs args);
    }
}
