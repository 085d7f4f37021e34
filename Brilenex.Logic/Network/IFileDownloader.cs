/*
 * Declares downloading an address to a local file, and asynchronously getting a remote file's size
 * as a long.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

using Brilenex.Framework;

namespace Brilenex.Logic.Network
{
    public interface IFileDownloader
    {
        /// <summary>
        /// By default an existing file is replaced, no progress callback is set and the token is
        /// CancellationToken.None; progress arrives as System.Net DownloadProgressChangedEventArgs.
        /// </summary>
        Task<TryResult> TryDownloadFileAsync(
            string address,
            string fileName,
            bool replaceFile = true,
            Action<DownloadProgressChangedEventArgs> progressChangedCallback = null,
            CancellationToken cancellationToken = default(CancellationToken)
        );

        Task<long> GetFileSizeAsync(string url);
    }
}
