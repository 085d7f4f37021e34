/*
 * Declares asynchronous signature correction yielding a TryResult of string: by video id and URL
 * format string, optionally with a jsRelativeUrl, or with only the last algorithm and no video id.
 */
using System.Threading.Tasks;
using Brilenex.Framework;

namespace Brilenex.MediaSources.YouTube.Logic.Decipherers
{
    public interface IDecipherer
    {
        Task<TryResult<string>> TryCorrectSignatureAsync(string signature, string videoId, string urlFormatString);

        Task<TryResult<string>> TryCorrectSignatureAsync(
            string signature,
            string videoId,
            string jsRelativeUrl,
            string urlFormatString);

        Task<TryResult<string>> TryCorrectSignatureWithLastAlgorithmAsync(string signature, string urlFormatString);
    }
}
