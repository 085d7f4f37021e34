/*
 * Declares a cancellable asynchronous search by query and a follow-up call taking
 * YouTubeNextLinkRequestData, both yielding YouTubeSearchResponseData.
 */
using System.Threading;
using System.Threading.Tasks;
using Brilenex.MediaSources.YouTube.Models;

namespace Brilenex.MediaSources.YouTube.Logic
{
    public interface IYouTubeSearchProvider
    {
        Task<YouTubeSearchResponseData> GetSearchResultAsync(
            string query,
            CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Unlike the first search, this takes no CancellationToken.
        /// </summary>
        Task<YouTubeSearchResponseData> GetSearchNextResultAsync(YouTubeNextLinkRequestData nextLinkRequestData);
    }
}
