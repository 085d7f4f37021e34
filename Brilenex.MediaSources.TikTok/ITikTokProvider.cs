/*
 * Contract for fetching embed information wrapped in a TryResult; TikTokHost checks IsFaulted and
 * treats a fault as an unresolved link.
 */
#nullable enable
using Brilenex.Framework;
using Brilenex.Framework.Extensions;
using Brilenex.MediaSources.TikTok.Api.Response;
using System.Threading;
using System.Threading.Tasks;

namespace Brilenex.MediaSources.TikTok
{
    public interface ITikTokProvider
    {
        Task<TryResult<EmbedResponse>> GetEmbedInfoAsync(string url, CancellationToken cancellationToken = default);
    }
}
