/*
 * Declares creating entities from a URL for a ConversionFormat and an HD flag, in a void form and
 * a Task-returning form that take identical parameters.
 */
using System.Threading.Tasks;

using Brilenex.Convert.Models;

namespace Brilenex.Logic.VideoDownloader
{
    public interface IVideoDownloader
    {
        void CreateEntitiesFromUrl(
            string url,
            ConversionFormat format,
            bool isHDQuality
        );

        Task CreateEntitiesFromUrlAsync(
            string url,
            ConversionFormat format,
            bool isHDQuality
        );
    }
}
