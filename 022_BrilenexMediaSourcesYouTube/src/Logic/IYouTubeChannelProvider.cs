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
        /// The original URL is passed alongside the id; urlType defaults to Value when the caller
        /// has not classified the link.
        /// </summary>
        Task<string> GetChannelTitleAsync(
            string id,
            string originalUrl,
            MediaSourceUrlCheckResult urlType = MediaSourceUrlCheckResult.Value);

        Task<string> GetChannelIdAsync(string channelName);
    }
}
