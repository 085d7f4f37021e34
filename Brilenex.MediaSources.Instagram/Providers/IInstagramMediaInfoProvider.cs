/*
 * Contract for reading media details and a direct download URL from a page URL.
 */
using System.Threading.Tasks;
using Brilenex.MediaSources.Instagram.Models;

namespace Brilenex.MediaSources.Instagram.Providers
{
    public interface IInstagramMediaInfoProvider
    {
        Task<InstagramMediaInfo> GetMediaInfoAsync(string url);

        Task<string> GetDownloadUrlAsync(string url);
    }
}
