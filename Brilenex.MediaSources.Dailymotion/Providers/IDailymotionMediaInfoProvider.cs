/*
 * The contract for loading a video's metadata by id; DailymotionHost falls back to a ytdl lookup
 * when it throws.
 */
#region

using System.Threading.Tasks;
using Brilenex.MediaSources.Dailymotion.Models;

#endregion

namespace Brilenex.MediaSources.Dailymotion.Providers
{
    public interface IDailymotionMediaInfoProvider
    {
        Task<DailymotionMediaInfo> GetMediaInfoAsync(string id);
    }
}
