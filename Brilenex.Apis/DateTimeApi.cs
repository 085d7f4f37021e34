/*
 * Fetches the server's current UTC time with a GET to time/getUtc. There is no error handling
 * here, so whatever the client raises passes straight to the caller.
 */
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Apis.Abstract;
using Brilenex.Apis.Responses;
using Tiny.RestClient;

namespace Brilenex.Apis
{
    public class DateTimeApi : ApiBase, IDateTimeApi
    {
        public DateTimeApi(TinyRestClient client) : base(client)
        {
        }

        public Task<DateResponse> GetDateTimeUtcAsync(CancellationToken cancellationToken = default)
            => Client.GetRequest("time/getUtc")
                     .ExecuteAsync<DateResponse>(cancellationToken);
    }
}
