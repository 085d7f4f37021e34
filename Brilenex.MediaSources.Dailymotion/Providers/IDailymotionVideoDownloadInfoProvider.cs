/*
 * Contract for looking up download links by video id; the shown implementation returns null when
 * none are found.
 */
using Brilenex.MediaSources.Dailymotion.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Brilenex.MediaSources.Dailymotion.Providers
{
    public interface IDailymotionVideoDownloadInfoProvider
    {
        Task<IReadOnlyCollection<DailymotionVideoDownloadInfo>> GetAsync(string id);
    }
}
