/*
 * Declares asynchronous playlist access by id (the YouTubePlayList, its title, whether it can be
 * parsed) and listing playlist strings from a page URL.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Brilenex.MediaSources.YouTube.Models;

namespace Brilenex.MediaSources.YouTube.Logic
{
    public interface IYouTubePlaylistProvider
    {
        Task<YouTubePlayList> GetYouTubePlaylistAsync(string id);

        Task<bool> PlaylistCanBeParsedAsync(string id);

        Task<string> GetYouTubePlaylistTitleAsync(string id);

        /// <summary>
        /// Returns a Task despite lacking an Async suffix, so callers must await it.
        /// </summary>
        Task<IReadOnlyCollection<string>> GetPlayListsFromPage(string url);
    }
}
