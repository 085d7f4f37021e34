/*
 * Looks up one experiment by id with a GET to experiment/byId, passing the id as the testId query
 * parameter. The reply gives an active flag and the experiment's data as a raw string.
 */
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Apis.Abstract;
using Brilenex.Apis.Responses;
using Brilenex.Framework;
using Tiny.RestClient;

namespace Brilenex.Apis
{
    public class ExperimentApi : ApiBase, IExperimentApi
    {
        public ExperimentApi(TinyRestClient client) : base(client)
        {
        }

        public Task<ExperimentResponse> GetAsync(string id, CancellationToken cancellationToken = default)
            => Client.GetRequest("experiment/byId")
                     .AddQueryParameter("testId", id)
                     .ExecuteAsync<ExperimentResponse>(cancellationToken);
    }
}
