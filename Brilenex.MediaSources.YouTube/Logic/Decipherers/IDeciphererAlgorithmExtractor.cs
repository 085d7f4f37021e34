/*
 * Declares one asynchronous call that maps a jsRelativeUrl to a string.
 */
using System.Threading.Tasks;

namespace Brilenex.MediaSources.YouTube.Logic.Decipherers
{
    public interface IDeciphererAlgorithmExtractor
    {
        Task<string> ExtractAsync(string jsRelativeUrl);
    }
}
