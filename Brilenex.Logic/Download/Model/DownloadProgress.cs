using System.Threading;

namespace Brilenex.Logic.Download.Model
{
    /// <summary>
    /// Bytes of one stream in its temp file and the stream's size (0 while unknown).
    /// </summary>
    public class DownloadProgress
    {
        private long _bytesDownloaded;
        private long _fileSize;

        public long BytesDownloaded => Interlocked.Read(ref _bytesDownloaded);

        public long FileSize => Interlocked.Read(ref _fileSize);

        internal void Reset(long fileSize, long bytesDownloaded)
        {
            Interlocked.Exchange(ref _fileSize, fileSize > 0 ? fileSize : 0);
            Interlocked.Exchange(ref _bytesDownloaded, bytesDownloaded);
        }

        internal void Add(int count)
        {
            Interlocked.Add(ref _bytesDownloaded, count);
        }
    }
}
