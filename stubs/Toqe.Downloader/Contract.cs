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

        public long Start { get; set; }

        public long Length { get; set; }

        public long End => Start + Length - 1;
    }
}

namespace Toqe.Downloader.Business.Contract.Events
{
    public class DownloadEventArgs : EventArgs
    {
        public DownloadEventArgs(object download)
        {
            Download = download;
        }

        public object Download { get; }
    }

    /// <summary>
    /// One block of data: Count bytes of Data belong at Offset of the remote file. Data is reused
    /// after the handlers return.
    /// </summary>
    public class DownloadDataReceivedEventArgs : DownloadEventArgs
    {
        public DownloadDataReceivedEventArgs(object download, byte[] data, long offset, int count)
            : base(download)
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
    public class DownloadStartedEventArgs : DownloadEventArgs
    {
        public DownloadStartedEventArgs(object download, long fileSize, long alreadyDownloadedSize, bool supportsResume)
            : base(download)
        {
            FileSize = fileSize;
            AlreadyDownloadedSize = alreadyDownloadedSize;
            SupportsResume = supportsResume;
        }

        public long FileSize { get; }

        public long AlreadyDownloadedSize { get; }

        public bool SupportsResume { get; }
    }

    public class DownloadCancelledEventArgs : DownloadEventArgs
    {
        public DownloadCancelledEventArgs(object download, Exception exception)
            : base(download)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }

    public class DownloadDelegates
    {
        public delegate void DownloadDataReceivedHandler(DownloadDataReceivedEventArgs args);

        public delegate void DownloadStartedHandler(DownloadStartedEventArgs args);

        public delegate void DownloadCompletedHandler(DownloadEventArgs args);

        public delegate void DownloadStoppedHandler(DownloadEventArgs args);

        public delegate void DownloadCancelledHandler(DownloadCancelledEventArgs args);
    }
}
