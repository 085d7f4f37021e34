/*
 * Checks license state against the backend. It does not derive from ApiBase but keeps the injected
 * shared client in its own field and uses it the same way. Both calls deserialize their reply into
 * ActiveStatusResponse.
 */
using System.Threading;
using System.Threading.Tasks;
using Brilenex.Apis.Responses;
using Tiny.RestClient;

namespace Brilenex.Apis
{
    public class LicenseApi : ILicenseApi
    {
        private readonly TinyRestClient _client;

        public LicenseApi(TinyRestClient client)
        {
            _client = client;
        }

        /// <summary>
        /// A GET that sends the user id as the deviceGuid query parameter and nothing else.
        /// </summary>
        public Task<ActiveStatusResponse> GetUserIsActiveAsync(string userId, CancellationToken cancellationToken = default)
            => _client.GetRequest("license/getStatusByDeviceGuid")
                      .AddQueryParameter("deviceGuid", userId)
                      .ExecuteAsync<ActiveStatusResponse>(cancellationToken);

        /// <summary>
        /// Posts the fixed app name, the user id as deviceGuid and the license key to the
        /// activation route. They go as form fields, not query parameters, so the key travels in
        /// the request body.
        /// </summary>
        public Task<ActiveStatusResponse> GetLicenseIsActiveAsync(
            string userId,
            string licenseKey,
            CancellationToken cancellationToken = default) => _client.PostRequest("license/activateLicense")
                                                                     .AddFormParameter("app", ConfigurationTokens.ApiAppName)
                                                                     .AddFormParameter("deviceGuid", userId)
                                                                     .AddFormParameter("licenseKey", licenseKey)
                                                                     .ExecuteAsync<ActiveStatusResponse>(cancellationToken);
    }
}
