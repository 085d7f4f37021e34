/*
 * Fetches track metadata for a URL, optionally passing extra arguments, and returns zero or more
 * tracks wrapped in a TryResult.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Framework;
using Brilenex.Ytdl.Model;

namespace Brilenex.Ytdl
{
    public interface IYtdlWrapper
    {
        Task<TryResult<IReadOnlyCollection<YtdlTrackInfo>>> GetTrackInfoAsync(string url, CancellationToken cancellationToken = default, string arguments = null);
    }
}
