/*
 * Declares one asynchronous call returning a TryResult of string from a video id, download URL and
 * player page source.
 */
using System.Threading.Tasks;
using Brilenex.Framework;

namespace Brilenex.MediaSources.YouTube.Logic.Decipherers
{
    public interface INSigDecoder
    {
        Task<TryResult<string>> DecodeNSigAsync(string videoId, string downloadUrl, string jsPlayerPageSource);
    }
}
