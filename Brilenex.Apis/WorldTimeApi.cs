/*
 * Reads the current UTC time from a public world-time service over plain HTTP, using its own
 * client separate from the backend one. No timeout is set here, so HttpClient's default of 100
 * seconds applies.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Apis.Responses;
using Brilenex.Framework;
using Tiny.RestClient;

namespace Brilenex.Apis
{
    public class WorldTimeApi : IWorldTimeApi
    {
        private const string BaseLink = "http://worldtimeapi.org/";
        private const string UtcTimeRequestRoute = "api/timezone/Etc/UTC";

        private readonly TinyRestClient _client;

        public WorldTimeApi()
        {
            _client = new TinyRestClient(new System.Net.Http.HttpClient(), BaseLink);
        }

        /// <summary>
        /// Wraps either the parsed reply or the thrown exception in a TryResult. Network errors,
        /// parse errors and cancellation all come back as a result rather than as an exception.
        /// </summary>
        public async Task<TryResult<WorldTimeApiResponse>> TryGetUtcTimeAsync(
            CancellationToken cancellationToken = default)
        {
            try
            {
                var response =
                    await _client.GetRequest(UtcTimeRequestRoute)
                                 .ExecuteAsync<WorldTimeApiResponse>(cancellationToken)
                                 .ConfigureAwait(false);
                return new TryResult<WorldTimeApiResponse>(response);
            }
            catch (Exception exception)
            {
                return new TryResult<WorldTimeApiResponse>(exception);
            }
        }
    }
}
