/*
 * An immutable pair of a stream URL and its resolution label, such as 720, yielded by the
 * translator's stream-listing methods.
 */
using System.Diagnostics.CodeAnalysis;

namespace Brilenex.MediaSources.Dailymotion.Models
{
    [ExcludeFromCodeCoverage]
    public class DailymotionVideoDownloadInfo
    {
        public readonly string Url;
        public readonly int Resolution;

        public DailymotionVideoDownloadInfo(string url, int resolution)
        {
            this.Url = url;
            this.Resolution = resolution;
        }
    }
}
