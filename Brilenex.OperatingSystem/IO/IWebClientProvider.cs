using System.Threading.Tasks;

namespace Brilenex.OperatingSystem.IO
{
    /// <summary>
    /// Downloads a file from a URL.
    /// </summary>
    public interface IWebClientProvider
    {
        /// <summary>
        /// Downloads <paramref name="address"/> into <paramref name="fileName"/>, replacing it.
        /// </summary>
        Task DownloadFileTaskAsync(string address, string fileName);
    }
}
