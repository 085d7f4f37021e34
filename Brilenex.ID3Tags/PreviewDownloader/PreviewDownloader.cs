/*
 * Downloads images with WebClient, either saving them to a file or buffering them in memory. Both
 * methods catch every exception and return it as a failed TryResult, so callers check the result
 * instead of catching.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Brilenex.Framework;
using Brilenex.Framework.Extensions;

namespace Brilenex.ID3Tags.PreviewDownloader
{
    public class PreviewDownloader : IPreviewDownloader
    {
        public async Task<TryResult> TryDownloadImageToFileAsync(string address, string path)
        {
            try
            {
                using (var client = new WebClient())
                {
                    await client.DownloadFileTaskAsync(new Uri(address), path).ConfigureAwait(false);
                    return TryResult.Success;
                }
            }
            catch (Exception e)
            {
                // Removes whatever partial file the failed download left at path, so a truncated
                // image is not left there.
                path.RemoveFileSafe();
                return e.ToFailedTryResult();
            }
        }

        public async Task<TryResult<Stream>> TryGetStreamAsync(string address)
        {
            try
            {
                using (var webClient = new WebClient())
                {
                    // The whole response is buffered in a MemoryStream, which stays usable after
                    // the WebClient is disposed.
                    return (new MemoryStream(await webClient.DownloadDataTaskAsync(new Uri(address))
                        .ConfigureAwait(false))).ToTryResult<Stream>();
                }
            }
            catch (Exception e)
            {
                return e.ToFailedTryResult();
            }
        }
    }
}
