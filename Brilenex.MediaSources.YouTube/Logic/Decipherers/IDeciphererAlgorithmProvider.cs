/*
 * Declares asynchronous lookup of read-only DeciphererAlgorithm collections by video id
 * (optionally with a jsRelativeUrl) or the last ones, plus reporting a failure for a video id and
 * script hash and updating one algorithm.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Brilenex.MediaSources.YouTube.Logic.Decipherers.Models;

namespace Brilenex.MediaSources.YouTube.Logic.Decipherers
{
    public interface IDeciphererAlgorithmProvider
    {
        Task<IReadOnlyCollection<DeciphererAlgorithm>> GetAsync(string videoId);

        Task<IReadOnlyCollection<DeciphererAlgorithm>> GetAsync(string videoId, string jsRelativeUrl);

        Task<IReadOnlyCollection<DeciphererAlgorithm>> GetLastAsync();

        Task SendDecoderFailureAsync(string videoId, string scriptHash);

        Task UpdateDeciphererAlgorithmAsync(DeciphererAlgorithm deciphererAlgorithm);
    }
}
