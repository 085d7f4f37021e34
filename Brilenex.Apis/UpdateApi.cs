/*
 * Asks the backend for available updates with a GET to update/check, sending the fixed app name
 * and the caller's current version string. The reply lists the changes. Timeout and headers come
 * from the shared client.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Apis.Abstract;
using Brilenex.Apis.Responses;
using Tiny.RestClient;

namespace Brilenex.Apis
{
    public class UpdateApi : ApiBase, IUpdateApi
    {
        public UpdateApi(TinyRestClient client) : base(client)
        {
        }

        public Task<UpdateResponse> GetAsync(string versionString, CancellationToken cancellationToken = default) =>
            Client.GetRequest("update/check")
                  .AddQueryParameter("app", ConfigurationTokens.ApiAppName)
                  .AddQueryParameter("currentVersion", versionString)
                  .ExecuteAsync<UpdateResponse>(cancellationToken);
    }
}
