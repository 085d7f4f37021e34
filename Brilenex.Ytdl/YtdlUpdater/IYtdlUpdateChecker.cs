/*
 * Queries a GitHub repository, given its owner and name, for its latest release and wraps the
 * response in a TryResult.
 */
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Framework;
using Brilenex.Apis.Responses;

namespace Brilenex.Ytdl.YtdlUpdater
{
    public interface IYtdlUpdateChecker
    {
        Task<TryResult<GitHubLatestReleaseResponse>> TryGetUpdateInfoAsync(string repositoryOwner, string repositoryName, CancellationToken cancellationToken = default);
    }
}
