/*
 * Fetches the latest GitHub release of a repository and turns the outcome into a TryResult. Any
 * exception, including cancellation through the token, is caught and returned as a faulted result.
 * Callers branch on IsFaulted instead of catching, and the update service skips a configuration
 * whose result is faulted.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Apis;
using Brilenex.Apis.Responses;
using Brilenex.Framework;

namespace Brilenex.Ytdl.YtdlUpdater
{
    public class YtdlUpdateChecker : IYtdlUpdateChecker
    {
        private readonly IGitHubApi _gitHubApi;

        public YtdlUpdateChecker(IGitHubApi gitHubApi)
        {
            _gitHubApi = gitHubApi;
        }

        public async Task<TryResult<GitHubLatestReleaseResponse>> TryGetUpdateInfoAsync(string repositoryOwner,
            string repositoryName, CancellationToken cancellationToken = default)
        {
            try
            {
                var response = await _gitHubApi
                    .GetLatestReleaseAsync(repositoryOwner, repositoryName, cancellationToken)
                    .ConfigureAwait(false);

                return new TryResult<GitHubLatestReleaseResponse>(response);
            }
            catch (Exception exc)
            {
                return new TryResult<GitHubLatestReleaseResponse>(exc);
            }
        }
    }
}
