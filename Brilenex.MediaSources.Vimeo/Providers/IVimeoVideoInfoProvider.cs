using System.Collections.Generic;
using System.Threading.Tasks;
using Brilenex.MediaSources.Vimeo.Models;

namespace Brilenex.MediaSources.Vimeo.Providers
{
    /// <summary>
    /// Source of stream lists and metadata, injected into VimeoHost so the HTTP scraping can be
    /// substituted.
    /// </summary>
    public interface IVimeoVideoInfoProvider
    {
        Task<IReadOnlyCollection<VimeoVideoDownloadInfo>> GetDownloadInfoAsync(string url);
        /// <summary>
        /// The id is used only to build a fallback title; the url is the page that gets fetched.
        /// </summary>
        Task<VimeoMediaInfo> GetMediaInfoAsync(string id, string url);
    }
}
