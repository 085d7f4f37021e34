/*
 * Reads the latest release of a public repository from the GitHub REST API, using its own client
 * separate from the backend client. The constructor picks one of three browser-like User-Agent
 * strings at random and asks for the v3 JSON media type. Each instance keeps that User-Agent for
 * its lifetime.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Apis.Responses;
using Brilenex.Framework;
using Tiny.RestClient;

namespace Brilenex.Apis
{
    public class GitHubApi : IGitHubApi
    {
        private const string BaseLink = "https://api.github.com/";
        private const string LatestReleaseRoute = "repos/{0}/{1}/releases/latest";

        private static readonly IReadOnlyList<string> UserAgents = new[]
        {
            "5.0 (Windows NT 6.1; Win64; x64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/84.0.4147.89 Safari/537.36",
            "Mozilla/5.0 (Windows NT 5.1; rv:12.0) Gecko/20100101 Firefox/12.0",
            "Mozilla/5.0 (Windows NT 6.1; WOW64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/40.0.2214.115 Safari/537.36"
        };

        private readonly TinyRestClient _client;

        public GitHubApi()
        {
            // The upper bound of Next is exclusive, so the index ranges over 0 to Count - 1, which
            // here is 0..2.
            var randomUserAgentIndex = new Random().Next(0, UserAgents.Count);
            // OR-ing adds TLS 1.0, 1.1 and 1.2 to the protocols already enabled. The setting is
            // static, so it applies process-wide rather than to this client alone.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls
                                                    | SecurityProtocolType.Tls11
                                                    | SecurityProtocolType.Tls12;
            _client = new TinyRestClient(new HttpClient(), BaseLink);
            _client.Settings.DefaultHeaders.Add("Accept", "application/vnd.github.v3+json");
            _client.Settings.DefaultHeaders.Add("User-Agent", UserAgents[randomUserAgentIndex]);
        }

        public async Task<GitHubLatestReleaseResponse> GetLatestReleaseAsync(
            string owner,
            string repo,
            CancellationToken cancellationToken = default)
        {
            // A null, empty or whitespace owner or repo is rejected before any request is built.
            if (owner.IsNullOrWhiteSpace())
                throw new NullReferenceException(nameof(owner));
            if (repo.IsNullOrWhiteSpace())
                throw new NullReferenceException(nameof(repo));
            // Example: owner "a" and repo "b" give repos/a/b/releases/latest, relative to the base
            // address.
            return await _client.GetRequest(string.Format(LatestReleaseRoute, owner, repo))
                                .ExecuteAsync<GitHubLatestReleaseResponse>(cancellationToken).ConfigureAwait(false);
        }
    }
}
