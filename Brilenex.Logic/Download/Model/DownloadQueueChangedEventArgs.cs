using System;

namespace Brilenex.Logic.Download.Model
{
    /// <summary>
    /// TotalCount is the waiting plus the running downloads.
    /// </summary>
    public class DownloadQueueChangedEventArgs : EventArgs
    {
        public DownloadQueueChangedEventArgs(int totalCount)
        {
            TotalCount = totalCount;
        }

        public int TotalCount { get; }
    }
}
