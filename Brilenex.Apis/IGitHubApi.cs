/*
 * Fetches the latest release for the repository named by owner and repo, with optional
 * cancellation.
 */
using Brilenex.Apis.Responses;
using System.Threading;
using System.Threading.Tasks;

namespace Brilenex.Apis
{
    public interface IGitHubApi
    {
        Task<GitHubLatestReleaseResponse> GetLatestReleaseAsync(string owner, string repo, CancellationToken cancellationToken = default);
    }
}
