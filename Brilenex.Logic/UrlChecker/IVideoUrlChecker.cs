/*
 * Declares checking a URL asynchronously and returning a VideoUrlCheckResult.
 */
using System.Threading.Tasks;

namespace Brilenex.Logic.UrlChecker
{
    public interface IVideoUrlChecker
    {
        Task<VideoUrlCheckResult> CheckAsync(
            string url
        );
    }
}
