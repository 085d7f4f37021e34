using System.Threading.Tasks;
using Brilenex.MediaSources.Enums;

namespace Brilenex.MediaSources.YouTube.Logic
{
    /// <summary>
    /// Resolves channel identity from either an id or a channel name.
    /// </summary>
    public interface IYouTubeChannelProvider
    {
        /// <summary>
        /// The original URL is passed alongside the id; urlType defaults to IdFromUrl (the id is a
        /// channel id); any other value reads the user page of the original URL.
        /// </summary>
        Task<string> GetChannelTitleAsync(
            string id,
            string originalUrl,
            MediaSourceUrlCheckResult urlType = MediaSourceUrlCheckResult.IdFromUrl);

        Task<string> GetChannelIdAsync(string channelName);
    }
}
