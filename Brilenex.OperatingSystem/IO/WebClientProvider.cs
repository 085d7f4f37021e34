using System.Net;
using System.Threading.Tasks;

namespace Brilenex.OperatingSystem.IO
{
    /// <summary>
    /// <see cref="IWebClientProvider"/> over a new <see cref="WebClient"/> per download.
    /// </summary>
    public class WebClientProvider : IWebClientProvider
    {
        /// <inheritdoc />
        public async Task DownloadFileTaskAsync(string address, string fileName)
        {
            using (var webClient = new WebClient())
            {
                await webClient.DownloadFileTaskAsync(address, fileName).ConfigureAwait(false);
            }
        }
    }
}
