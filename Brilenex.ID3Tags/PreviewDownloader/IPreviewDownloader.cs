/*
 * Fetches a remote image into a file or an in-memory stream, reporting the outcome as a TryResult.
 */
using System.IO;
using System.Threading.Tasks;
using Brilenex.Framework;

namespace Brilenex.ID3Tags.PreviewDownloader
{
    public interface IPreviewDownloader
    {
        Task<TryResult> TryDownloadImageToFileAsync(string address, string path);

        Task<TryResult<Stream>> TryGetStreamAsync(string address);
    }
}
